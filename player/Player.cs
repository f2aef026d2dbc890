// The start: does the engine's part for this game. It builds the scene, runs the frame loop and
// takes the typed commands, printing the screen after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Fillwords.Controllers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace FillwordsPlayer
{
    public class Player
    {
        /// <summary>
        /// How many seconds of frames run after the scene is built and after every command, so that
        /// what a command started has time to advance before Screen reads the texts.
        /// </summary>
        public const float SecondsAfterCommand = 2f;

        public GameObject Root { get; private set; }

        /// <summary>Builds the scene and runs its first seconds; the screen is then ready to read.</summary>
        public Player()
        {
            Root = SceneBuilder.Build();
            // SceneBuilder.Build only activates the root and runs no frames, so the scene's first
            // seconds are run here, before Main's first Screen call.
            PlayerLoop.RunFrames(SecondsAfterCommand);
        }

        public static void Main(string[] args)
        {
            // Where no server is set, the game talks to this machine only.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("FILLWORDS_SERVER")))
            {
                // The variable is set before the Player is constructed, so code that runs during
                // the scene build and its first frames already sees it.
                Environment.SetEnvironmentVariable("FILLWORDS_SERVER", "http://127.0.0.1:8080/api");
            }
            var player = new Player();
            Console.WriteLine(player.Screen());
            string line;
            // The loop ends on end of input (ReadLine gives null), when Application.isQuitting is
            // set, or on a line that trims to "quit"; each of these exits reaches the
            // PlayerPrefs.Save below.
            while ((line = Console.ReadLine()) != null && !Application.isQuitting)
            {
                if (line.Trim() == "quit")
                {
                    break;
                }
                // Each command is echoed with "> " ahead of its screen, so a transcript shows
                // which output belongs to which command.
                Console.WriteLine("> " + line);
                Console.WriteLine(player.Run(line));
            }
            PlayerPrefs.Save();
        }

        /// <summary>Runs one typed command, then two seconds of frames, and returns the screen.</summary>
        public string Run(string command)
        {
            // RemoveEmptyEntries drops the empty words that repeated spaces would give. A blank
            // line yields no words, so Execute is skipped but the frames still run and the screen
            // is printed again.
            var words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var error = words.Length == 0 ? null : Execute(words);
            PlayerLoop.RunFrames(SecondsAfterCommand);
            // A command's message, such as a usage line or "no active button", is printed above
            // the screen that follows it.
            return error == null ? Screen() : error + "\n" + Screen();
        }

        private string Execute(string[] words)
        {
            switch (words[0])
            {
                case "click":
                    // With an index, FindAll's matches are counted in hierarchy order. For
                    // example, "click OkButton 1" presses the second matching button, and an index
                    // past the end gives null. Without an index, Find takes the last match.
                    var button = words.Length > 2 ? FindAll<Button>(words[1]).ElementAtOrDefault(int.Parse(words[2])) : Find<Button>(words[1]);
                    if (button == null)
                    {
                        return "no active button " + words[1];
                    }
                    button.onClick.Invoke();
                    return null;
                case "toggle":
                    var toggle = Find<Toggle>(words[1]);
                    if (toggle == null)
                    {
                        return "no active toggle " + words[1];
                    }
                    // Any third word other than "on" sets the toggle off. For example, "toggle
                    // SoundToggle off" sets isOn to false.
                    toggle.isOn = words[2] == "on";
                    return null;
                case "trace":
                    return Trace(words.Skip(1).ToArray());
                case "drag":
                    // GetComponent accepts the interface type, so any active component that
                    // handles drags can be found by its object's name.
                    var handler = Find<IDragHandler>(words[1]);
                    if (handler == null)
                    {
                        return "nothing to drag at " + words[1];
                    }
                    // Only delta is filled in, parsed with the invariant culture so "." is the
                    // decimal mark whatever the machine's locale. For example, "drag Board 12.5
                    // -3" sends delta (12.5, -3).
                    handler.OnDrag(new PointerEventData
                    {
                        delta = new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture))
                    });
                    return null;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    PlayerLoop.RunFrame();
                    return null;
                case "wait":
                    // These seconds come before Run's usual two. For example, "wait 3" advances
                    // five seconds before the screen is read.
                    PlayerLoop.RunFrames(float.Parse(words[1], CultureInfo.InvariantCulture));
                    return null;
                default:
                    // Any unknown first word returns this usage line; Run still runs the frames
                    // and appends the screen beneath it.
                    return "commands: click NAME [INDEX], toggle NAME on|off, trace R,C R,C ..., drag NAME DX DY, back, wait S, quit";
            }
        }

        /// <summary>Pointer down on the first cell, enter on each next, up on the last.</summary>
        private string Trace(string[] positions)
        {
            // Every position is resolved before any pointer event is sent, so one unknown position
            // makes the whole trace send nothing.
            var cells = new List<CharacterCellController>();
            foreach (var position in positions)
            {
                var rowColumn = position.Split(',');
                // "R,C" compares R with Position.x and C with Position.y. For example, "2,3" picks
                // the cell whose Position is (2, 3).
                var cell = BoardCells().FirstOrDefault(c => c.Position.x == int.Parse(rowColumn[0]) && c.Position.y == int.Parse(rowColumn[1]));
                if (cell == null)
                {
                    return "no board cell at " + position;
                }
                cells.Add(cell);
            }
            // Reached only by "trace" with no positions after it.
            if (cells.Count == 0)
            {
                return "trace needs cells";
            }
            // With a single cell, that cell gets pointer down and then pointer up, with no enter
            // events between them.
            cells[0].OnPointerDown(new PointerEventData());
            foreach (var cell in cells.Skip(1))
            {
                cell.OnPointerEnter(new PointerEventData());
            }
            cells[cells.Count - 1].OnPointerUp(new PointerEventData());
            return null;
        }

        /// <summary>The topmost (last in hierarchy order) active object named NAME, or whose path ends with it.</summary>
        public T Find<T>(string name) where T : class
        {
            // Returns null when nothing matches. Among several matches, the one latest in
            // hierarchy order wins.
            return FindAll<T>(name).LastOrDefault();
        }

        /// <summary>The active objects named NAME, or whose path ends with it, in hierarchy order.</summary>
        public IEnumerable<T> FindAll<T>(string name) where T : class
        {
            foreach (var gameObject in PlayerLoop.SceneObjects())
            {
                var found = gameObject.GetComponent<T>();
                // A name matches the object's own name exactly, or the end of its path after a
                // "/". For example, "Content/OkButton" picks out an OkButton whose parent is named
                // Content. Inactive objects are skipped even when they hold the component.
                if (found != null && gameObject.activeInHierarchy && (gameObject.name == name || PathOf(gameObject).EndsWith("/" + name)))
                {
                    yield return found;
                }
            }
        }

        public IEnumerable<CharacterCellController> BoardCells()
        {
            // Unity's FindObjectsOfType returns only active objects, so the CharacterCell template
            // under the inactive Prefabs holder is not among them. Its order is not the board's,
            // which is why Screen sorts the cells by position.
            return UnityEngine.Object.FindObjectsOfType<CharacterCellController>();
        }

        /// <summary>
        /// Every active text in hierarchy order, then the board while the game view is up (each
        /// letter with its found word's id, '-' for none), then what was logged.
        /// </summary>
        public string Screen()
        {
            var screen = new StringBuilder();
            foreach (var gameObject in PlayerLoop.SceneObjects())
            {
                var text = gameObject.GetComponent<Text>();
                if (text != null && text.isActiveAndEnabled && !string.IsNullOrEmpty(text.text)
                    && gameObject.transform.parent?.parent?.GetComponent<CharacterCellController>() == null)
                {
                    screen.Append(PathOf(gameObject)).Append(": ").Append(text.text).Append('\n');
                }
            }
            var cells = BoardCells().ToList();
            // The board is printed only while the router's game view is active and at least one
            // cell exists.
            if (RouterController.Instance.gameView.activeSelf && cells.Count > 0)
            {
                screen.Append("board:\n");
                // Rows are grouped by Position.x in ascending order, and each row is sorted by
                // Position.y. A row can read "A0 B- C1": letters uppercased, each followed by its
                // found word's id, or by "-" when FoundWordId is negative.
                foreach (var row in cells.GroupBy(c => c.Position.x).OrderBy(g => g.Key))
                {
                    screen.Append("  ").Append(string.Join(" ", row.OrderBy(c => c.Position.y)
                        .Select(c => c.Character.ToUpper() + (c.FoundWordId < 0 ? "-" : c.FoundWordId.ToString())))).Append('\n');
                }
            }
            // The logged messages come after the texts and the board, one "log:" line each.
            foreach (var message in UnityEngine.Debug.TakeMessages())
            {
                screen.Append("log: ").Append(message).Append('\n');
            }
            return screen.ToString();
        }

        private static string PathOf(GameObject gameObject)
        {
            var path = gameObject.name;
            // The walk stops at the ancestor that has no parent, so the root's name is never part
            // of a path. For example, PlayButton under Scene/Canvas/MainMenu gives
            // "Canvas/MainMenu/PlayButton", and a direct child of the root gives just its own
            // name.
            for (var parent = gameObject.transform.parent; parent != null && parent.parent != null; parent = parent.parent)
            {
                path = parent.name + "/" + path;
            }
            return path;
        }
    }
}
