/*
 * Draws a scrollable half-circle progress arc with one colored segment per pack, pack logos along
 * it, and profile pins for the local player and for friends or simulated bots. Awake builds the
 * logos, OnEnable loads or simulates the players and rebuilds the pins, and dragging changes a
 * shared angle offset. UpdateViews turns that offset into segment boundaries for the image's
 * material and into positions for logos and pins. Every change to the offset or to the pin lists
 * must end with a call to it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using Fillwords.Utils;
using Fillwords.Models;
using Fillwords.Controllers;
using Fillword.Utils;

namespace Fillwords.Views
{
    public class GameProgressArcView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public GameObject packLogoPrefab;
        public GameObject playerProfilePinViewPrefab;

        [Space]
        public Color templatePackColor;
        public Sprite templatePackSprite;

        private PacksInfo _packsInfo;
        private Image _gameProgressArcImage;
        /// <summary>
        /// Degrees the arc is turned by: anything at progress angle a is drawn at screen angle a
        /// minus this value, and only 0° to 180° is on screen.
        /// </summary>
        private float _angleOffset;
        /// <summary>
        /// One logo per pack plus a trailing template logo at index PacksCount, placed after the
        /// last real pack.
        /// </summary>
        private RectTransform[] _packLogos;
        public float segmentAngle = 30f;
        public float scrollSpeed = 1f;
        /// <summary>
        /// UpdateViews fills the first segmentsCount entries with boundary cosines and colors and
        /// passes that count to the material with them.
        /// </summary>
        private readonly float[] _segmentAngles = new float[10];
        private readonly Color[] _segmentColors = new Color[10];

        /// <summary>
        /// Parallel lists: the pin at index i sits at progress angle _playerProfilePinProgress[i],
        /// in degrees.
        /// </summary>
        private List<RectTransform> _playerProfilePinViews = new List<RectTransform>();
        private List<float> _playerProfilePinProgress = new List<float>();

        void Awake()
        {
            _packsInfo = Singleton<PacksInfo>.Instance;
            _gameProgressArcImage = GetComponent<Image>();
            _angleOffset = 0f;
            
            // The extra slot holds the template logo created after the loop.
            _packLogos = new RectTransform[_packsInfo.PacksCount + 1];

            for (int i = 0; i < _packsInfo.PacksCount; i++)
            {
                RectTransform packLogoTransform = Instantiate(packLogoPrefab, Vector3.zero, Quaternion.identity).GetComponent<RectTransform>();
                packLogoTransform.transform.SetParent(transform, false);
                // Each logo is moved to the front of the child list, so it draws behind the
                // children already there.
                packLogoTransform.transform.SetAsFirstSibling();
                packLogoTransform.gameObject.SetActive(false);
                packLogoTransform.GetComponent<GameProgressArcPackLogoView>().UpdateView(i);

                _packLogos[i] = packLogoTransform;
            }

            RectTransform templatePackLogoTransform = Instantiate(packLogoPrefab, Vector3.zero, Quaternion.identity).GetComponent<RectTransform>();
            templatePackLogoTransform.transform.SetParent(transform, false);
            templatePackLogoTransform.transform.SetAsFirstSibling();
            templatePackLogoTransform.gameObject.SetActive(false);
            templatePackLogoTransform.GetComponent<GameProgressArcPackLogoView>().UpdateView(templatePackColor, templatePackSprite);

            _packLogos[_packLogos.Length - 1] = templatePackLogoTransform;

            // No pins exist yet at this point; OnEnable adds them.
            UpdateViews();
        }

        void OnEnable()
        {
            UpdatePlayerInfos();           
        }

        /// <summary>
        /// Tops the given bots up to Consts.MaxBotsCount with new ones, keeping bot ids unique
        /// within 0 to 19 and putting each new bot in a pack that has no bot yet.
        /// </summary>
        List<PlayerInfo> GenerateBots(List<PlayerInfo> initBotsList = null)
        {
            List<PlayerInfo> botsPlayerInfo = new List<PlayerInfo>();

            if (initBotsList != null)
            {
                botsPlayerInfo.AddRange(initBotsList);
            }

            List<int> botsIDs = new List<int>();
            int[] botsCountInPacks = new int[Singleton<PacksInfo>.Instance.PacksCount];
            for (int i = 0; i < botsPlayerInfo.Count; i++)
            {
                // Kept bots' ids are recorded so new ids skip them, and their packs are counted so
                // new bots avoid those packs.
                botsIDs.Add(int.Parse(botsPlayerInfo[i].id));
                botsCountInPacks[Singleton<PacksInfo>.Instance.ScoreToLevelInfo(botsPlayerInfo[i].score).x]++;
            }

            while(botsPlayerInfo.Count < Consts.MaxBotsCount)
            {
                PlayerInfo playerInfo = new PlayerInfo();
                playerInfo.isBot = true;
                // The int overload of Random.Range excludes the upper bound, so speed is 60 to
                // 149.
                playerInfo.speed = Random.Range(60, 150);

                int id = Random.Range(0, 20);
                // Probes upward to the next free id, wrapping at 20; e.g. if 19 is taken the
                // search continues at 0.
                while (botsIDs.Contains(id))
                {
                    id = (id + 1) % 20;
                }

                botsIDs.Add(id);
                playerInfo.id = id.ToString();

                IntVector2 levelInfo = new IntVector2();
                bool check = true;
                while (check)
                {
                    // Packs are drawn from 0 to PacksCount - 4, so the last three packs never get
                    // a new bot; the draw repeats until it lands in a pack with no bot.
                    levelInfo.x = Random.Range(0, Singleton<PacksInfo>.Instance.PacksCount - 3);
                    levelInfo.y = Random.Range(0, Singleton<PacksInfo>.Instance.packLevelsCount[levelInfo.x]);
                    check = botsCountInPacks[levelInfo.x] >= 1;
                }
                botsCountInPacks[levelInfo.x]++;

                playerInfo.score = Singleton<PacksInfo>.Instance.LevelInfoToScore(levelInfo);

                botsPlayerInfo.Add(playerInfo);
            }

            return botsPlayerInfo;
        }

        /// <summary>
        /// Loads the friend list, creating or advancing bots when it holds bots, then prepends the
        /// local player and rebuilds the pins.
        /// </summary>
        public void UpdatePlayerInfos()
        {
            List<PlayerInfo> playersInfoList = PlayerSettings.Instance.FriendsInfoList;

            if (playersInfoList.Count == 0)
            {
                // An empty list is filled with fresh bots and the simulation clock starts now.
                playersInfoList = GenerateBots();

                PlayerSettings.Instance.FriendsInfoList = playersInfoList;
                PlayerSettings.Instance.LastBotsSimulationDate = System.DateTime.Now;
            }
            else if (playersInfoList[0].isBot)
            {
                // Only a bot list is simulated, judged by its first entry; a list of real friends
                // is left as stored.
                System.DateTime lastBotsSimulation = PlayerSettings.Instance.LastBotsSimulationDate;
                // Whole hours only: under an hour nothing changes and the timestamp stays, so the
                // time keeps adding up.
                int passedHours = (int)(System.DateTime.Now - lastBotsSimulation).TotalHours;

                if (passedHours > 0)
                {
                    int totalScore = Singleton<PacksInfo>.Instance.TotalScore();
                    // Runs backwards so RemoveAt does not skip the entry after a removed one.
                    for (int i = playersInfoList.Count - 1; i >= 0; i--)
                    {
                        // Each bot gains a random amount below 3% of its score per hour; e.g.
                        // score 200 after 2 hours gives RoundToInt(12) = 12, so a gain of 0 to 11.
                        playersInfoList[i].score += Random.Range(0, Mathf.RoundToInt(3f * passedHours * playersInfoList[i].score / 100f));

                        // Bots that reach the total score of all packs are dropped, and
                        // GenerateBots below refills the list.
                        if (playersInfoList[i].score >= totalScore)
                        {
                            playersInfoList.RemoveAt(i);
                        }
                    }
                    playersInfoList = GenerateBots(playersInfoList);

                    PlayerSettings.Instance.LastBotsSimulationDate = System.DateTime.Now;
                    PlayerSettings.Instance.FriendsInfoList = playersInfoList;
                }
            }

            int lastPackId = PlayerSettings.Instance.UnlockedPackId;
            int lastLevelId = PlayerSettings.Instance.UnlockedLevelId(lastPackId);

            // The local player goes first with an empty id, which UpdatePlayersInfoViews uses to
            // recognise it; its score comes from the unlocked pack and level.
            playersInfoList.Insert(0, new PlayerInfo(string.Empty, Singleton<PacksInfo>.Instance.LevelInfoToScore(new IntVector2(lastPackId, lastLevelId)), false, 100));

            UpdatePlayersInfoViews(playersInfoList);
        }

        /// <summary>
        /// Destroys the old pins, builds one per player with its progress angle and pack color, and
        /// centres the arc on the local player.
        /// </summary>
        private void UpdatePlayersInfoViews(List<PlayerInfo> playerInfos)
        {
            for (int i = 0; i < _playerProfilePinViews.Count; i++)
            {
                Destroy(_playerProfilePinViews[i].gameObject);
            }
            _playerProfilePinViews.Clear();
            _playerProfilePinProgress.Clear();

            for (int i = 0; i < playerInfos.Count; i++)
            {
                PlayerInfo playerInfo = playerInfos[i];
                RectTransform playerProfilePinViewRect = Instantiate(playerProfilePinViewPrefab, Vector3.zero, Quaternion.identity).GetComponent<RectTransform>();
                playerProfilePinViewRect.transform.SetParent(transform, false);
                playerProfilePinViewRect.transform.SetAsFirstSibling();
                playerProfilePinViewRect.gameObject.SetActive(false);

                _playerProfilePinViews.Add(playerProfilePinViewRect);

                // A finished game's pin stands at the arc's end.
                IntVector2 playerLevelInfo = Singleton<PacksInfo>.Instance.ScoreToReachedLevelInfo(playerInfo.score);

                // Whole packs times segmentAngle plus the reached fraction of the current pack,
                // capped at one segment; e.g. segmentAngle 30, pack 2, level 5 of 10 gives 60 + 15
                // = 75.
                float playerProgress = segmentAngle * playerLevelInfo.x + segmentAngle * Mathf.Min(1f, 1f * playerLevelInfo.y / Singleton<PacksInfo>.Instance.packLevelsCount[playerLevelInfo.x]);
                _playerProfilePinProgress.Add(playerProgress);
                PlayerProfilePinView playerProfilePinView = playerProfilePinViewRect.GetComponent<PlayerProfilePinView>();
                playerProfilePinView.UpdateView(Singleton<PacksInfo>.Instance.packColors[playerLevelInfo.x]);
                


                if (playerInfo.isBot)
                {
                    // A bot's id picks its avatar.
                    playerProfilePinView.SetBotAvatar(int.Parse(playerInfo.id));
                }
                else
                {
                    if (string.IsNullOrEmpty(playerInfo.id))
                    {
                        // Sets the offset so the local pin lands at 90°, the top of the arc; e.g.
                        // progress 75 gives offset -15.
                        _angleOffset = playerProgress - 90f;
                        playerProfilePinView.LoadPlayerAvatar(null);
                    }
                    else
                    {
                        playerProfilePinView.LoadPlayerAvatar(playerInfo.id);
                    }
                }
            }

            UpdateViews();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Drag length is turned into degrees of rotation, scaled by scrollSpeed.
            float scrollValue = eventData.delta.magnitude * scrollSpeed;
            // A rightward drag lowers the offset, as does an upward drag on the left half of the
            // screen; a leftward drag or an upward drag on the right half raises it.
            if (Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y))
            {
                //Horizontal Scroll View
                scrollValue *= -Mathf.Sign(eventData.delta.x);
            }
            else
            {
                //Vertical Scroll View
                scrollValue *= Mathf.Sign(eventData.delta.y);
                if (eventData.position.x < Screen.width / 2f)
                {
                    scrollValue *= -1f;
                }
            }

            _angleOffset += scrollValue;
            // At -90 the first pack starts at the top of the arc; the upper bound keeps the end of
            // the last pack at or past 140°. E.g. 10 packs of 30° allow offsets from -90 to 160.
            _angleOffset = Mathf.Min(Mathf.Max(-90f, _angleOffset), _packsInfo.PacksCount * segmentAngle - 140f);
            UpdateViews();
        }

        /// <summary>
        /// Rebuilds the arc from _angleOffset: every segment reaching past 0° adds a boundary and
        /// color, the pass stops after the first segment starting past 180°, and logos and pins go
        /// on circles around (750, 0).
        /// </summary>
        void UpdateViews()
        {
            if (_packLogos != null)
            {
                for (int i = 0; i < _packLogos.Length; i++)
                {
                    _packLogos[i].gameObject.SetActive(false);
                }

                float startAngle = 0f;
                int segmentsCount = 0;
                for (int i = 0, length = _packsInfo.PacksCount; i < length + 1; i++)
                {
                    // Screen angle at which segment i begins.
                    float endAngle = startAngle - _angleOffset;

                    // Segments ending at or before 0° are off screen and skipped.
                    if (endAngle > -segmentAngle)
                    {
                        if (i < length)
                        {
                            // A negative offset leaves an empty gap before pack 0, filled by a
                            // clear segment ending at |offset| degrees.
                            if (i == 0 && _angleOffset < 0f)
                            {
                                _segmentAngles[segmentsCount] = Mathf.Cos(Mathf.Abs(_angleOffset) * Mathf.Deg2Rad);
                                _segmentColors[segmentsCount] = Color.clear;

                                segmentsCount++;
                            }
                            
                            // The far edge of the segment is clamped to 0° to 180° and stored as
                            // its cosine; e.g. offset -15 and segmentAngle 30 put pack 0 at 15° to
                            // 45°, so the gap stores cos 15° ≈ 0.966 and the pack cos 45° ≈ 0.707.
                            _segmentAngles[segmentsCount] = Mathf.Cos(Mathf.Max(Mathf.Min(endAngle + segmentAngle, 180f), 0f) * Mathf.Deg2Rad);
                            _segmentColors[segmentsCount] = _packsInfo.packColors[i];

                            segmentsCount++;
                        }

                        if (endAngle > 180f)
                        {
                            break;
                        }
                        
                        // Logos show only from 0° upward, the epsilon test catching a start of
                        // exactly 0°; the template index gets a logo but no segment.
                        if (endAngle > 0f || Mathf.Abs(endAngle) < float.Epsilon)
                        {
                            Vector2 packLogoPosition = new Vector2(-725f, 0f);
                            // Rotating (-725, 0) clockwise by the angle and adding (750, 0) puts
                            // 0° at (25, 0), 90° at (750, 725) and 180° at (1475, 0).
                            packLogoPosition = Quaternion.Euler(0f, 0f, -endAngle) * packLogoPosition;
                            _packLogos[i].anchoredPosition = packLogoPosition + new Vector2(750f, 0f);
                            _packLogos[i].gameObject.SetActive(true);
                        }
                    }

                    startAngle += segmentAngle;
                }

                _gameProgressArcImage.material.SetInt("_segmentsCount", segmentsCount);
                _gameProgressArcImage.material.SetFloatArray("_segmentAngles", _segmentAngles);
                _gameProgressArcImage.material.SetColorArray("_segmentColors", _segmentColors);
            }
            
            for (int i = 0; i < _playerProfilePinViews.Count; i++)
            {
                float endAngle = _playerProfilePinProgress[i] - _angleOffset;
                // Pins use a radius of 740 and are shown only strictly between 0° and 180°.
                if (endAngle > 0f && endAngle < 180f)
                {
                    _playerProfilePinViews[i].gameObject.SetActive(true);
                    Vector2 playerProfilePinPosition = new Vector2(-740f, 0f);
                    playerProfilePinPosition = Quaternion.Euler(0f, 0f, -endAngle) * playerProfilePinPosition;
                    _playerProfilePinViews[i].anchoredPosition = playerProfilePinPosition + new Vector2(750f, 0f);
                }
                else
                {
                    _playerProfilePinViews[i].gameObject.SetActive(false);
                }


            }
        }
    }
}
