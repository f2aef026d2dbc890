using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Fillwords.Views
{
    /// <summary>
    /// A player's pin on the progress arc: coloured by the player's pack, with a bot's, a
    /// friend's or the player's own avatar.
    /// </summary>
    public class PlayerProfilePinView : MonoBehaviour
    {
        public Image pinImage;
        public Image avatarImage;
        public Sprite playerAvatarSprite;
        public Sprite[] botAvatarSprites;

        public void UpdateView(Color color)
        {
            pinImage.color = color;
        }

        public void SetBotAvatar(int id)
        {
            avatarImage.sprite = botAvatarSprites[id];
        }

        /// <summary>
        /// A null id is the player's own avatar; any other is a friend's picture.
        /// </summary>
        public void LoadPlayerAvatar(string id)
        {
            if (id == null)
            {
                avatarImage.sprite = playerAvatarSprite;
                return;
            }
            FB.API("/" + id + "/picture?type=square", HttpMethod.GET, result =>
            {
                if (string.IsNullOrEmpty(result.Error) && result.Texture != null)
                {
                    avatarImage.sprite = Sprite.Create(result.Texture, new Rect(0, 0, result.Texture.width, result.Texture.height), new Vector2(0.5f, 0.5f));
                }
            });
        }
    }
}
