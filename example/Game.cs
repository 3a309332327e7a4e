/*
 * Builds the ZigZag scene in code, loads it and drives it from typed commands, turning the live
 * objects back into text after each one. The constructor creates the objects and fills their
 * private serialized fields by reflection through Set and Panel. Run maps a command either to a
 * button press through Press or to a count of fixed 1/60-second frames. Render reads the open
 * panel, the hero and the nearby tiles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Valratra.UI;
using Object = UnityEngine.Object;

namespace ZenreNix.ZigZag.Example
{
    /// <summary>
    /// Does Unity's part as host: builds the scene in code with blank placeholders for art, sets
    /// serialized fields as scene loading does, runs frames and passes typed input to the buttons.
    /// </summary>
    public class Game
    {
        private const float FrameTime = 1f / 60;

        /// <summary>
        /// openPath picks the tile generator: OpenPathController when true, otherwise
        /// PathController with a 30-tile pool and a tree template. Everything is wired before
        /// Engine.Load, which is when the engine sends Awake and OnEnable to the objects present.
        /// </summary>
        public Game(bool openPath)
        {
            var managers = new GameObject("Managers");
            managers.AddComponent<InputManager>();
            var gameManager = managers.AddComponent<GameManager>();
            managers.AddComponent<ScoreManager>();
            managers.AddComponent<SaveDataManager>();
            Set(managers.AddComponent<AudioController>(), "_audioSource", managers.AddComponent<AudioSource>(),
                "_buttonSound", new AudioClip { name = "button" }, "_errorSound", new AudioClip { name = "error" });
            Set(managers.AddComponent<AchievementsManager>(), "_allHeroesAchievementId", "all-heroes");
            managers.AddComponent<ThirdPartyManager>();

            var player = new GameObject("Player");
            // GameManager must know the player before loading, since ScoreManager.OnEnable
            // subscribes through GameManager.Instance.PlayerController during Engine.Load.
            Set(gameManager, "_playerController", player.AddComponent<PlayerController>());
            player.AddComponent<Animator>();
            Set(player.AddComponent<AnimationManager>(), "_shadow", Child(player, "Shadow"));
            // Prices and heroes are parallel arrays: hero i costs _prices[i] gems, so Hero0 is
            // free and Hero2 costs 100. Render finds the shown model by the Hero name prefix.
            Set(player.AddComponent<PlayerSelection>(), "_prices", new[] { 0, 50, 100 },
                "_heroes", new[] { Child(player, "Hero0"), Child(player, "Hero1"), Child(player, "Hero2") });

            var tile = new GameObject("Tile");
            var pathElement = tile.AddComponent<PathElement>();
            Set(pathElement, "_gem", Child(tile, "Gem"), "_obstacle", Child(tile, "Obstacle"));
            // The tile is only a template for the path controller. Because it is inactive,
            // FindObjectsOfType skips it, so it never appears on the map or counts as ground in
            // PlayerController.EnterCell.
            tile.SetActive(false);
            var path = new GameObject("Path");
            if (openPath)
            {
                Set(path.AddComponent<OpenPathController>(), "_pathElementPrefab", pathElement);
            }
            else
            {
                var tree = new GameObject("Tree");
                tree.SetActive(false);
                Set(path.AddComponent<PathController>(), "_pathElementPrefab", pathElement, "_pathPoolSize", 30, "_treePrefab", tree);
            }

            var canvas = new GameObject("Canvas");
            Set(canvas.AddComponent<GameCanvas>(), "_panelMainMenu", Panel<PanelMainMenu>(canvas), "_panelGame", Panel<PanelGame>(canvas),
                "_panelGameOver", Panel<PanelGameOver>(canvas), "_panelShop", Panel<PanelShop>(canvas));

            Engine.Load();
            // Load sends Awake and OnEnable. This first frame sends Start, which is when
            // GameCanvas opens the main menu, so Render has a panel to show.
            Engine.Frame(FrameTime);
        }

        /// <summary>
        /// Runs one typed command; false once the player quits.
        /// </summary>
        public bool Run(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }

            if (words[0] == "quit")
            {
                return false;
            }

            if (words[0] == "tap")
            {
                Press("tapScreen");
            }
            else if (words[0] == "click" && words.Length > 1)
            {
                // Buttons are named by Panel: the field name without its underscore and without
                // every "Button". A field _playButton would therefore be pressed with "click
                // play".
                Press(words[1]);
            }
            else if (words[0] == "wait" && words.Length > 1 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
            {
                // The frame count is rounded: "wait 0.5" gives Math.Round(0.5 / (1/60)) = 30
                // frames. A time under half a frame, or a negative one, runs no frames.
                for (var i = 0; i < Math.Round(seconds / FrameTime); i++)
                {
                    Engine.Frame(FrameTime);
                }
            }
            else
            {
                Console.WriteLine("unknown command: " + line);
            }

            return true;
        }

        /// <summary>
        /// Stands in for the renderer: the open panel, the hero and a map of the tiles around it
        /// (# tile, * gem, X obstacle, @ hero; +z is up).
        /// </summary>
        public string Render()
        {
            // Only active objects are searched, and every closed panel is inactive, so this finds
            // the open panel; Render needs one to be open. If two were open, the one built first
            // in the constructor wins.
            var panel = Object.FindObjectOfType<ValratraPanel>();
            var text = new StringBuilder("[" + panel.name + "]");
            foreach (var label in panel.GetComponentsInChildren<Text>())
            {
                text.Append($" {label.name}: {label.text}{(label.color.Equals(Color.red) ? " (red)" : "")};");
            }

            foreach (var image in panel.GetComponentsInChildren<Image>().Where(i => i.sprite != null))
            {
                text.Append($" {image.name}: {image.sprite.name};");
            }

            var buttons = panel.GetComponentsInChildren<ValratraButton>().Select(b => b.name + (b.Button.interactable ? "" : " (disabled)"));
            text.Append("\nbuttons: " + string.Join(", ", buttons));

            var player = GameManager.Instance.PlayerController;
            var heroX = Mathf.RoundToInt(player.transform.position.x);
            var heroZ = Mathf.RoundToInt(player.transform.position.z);
            var running = player.GetComponent<Animator>().GetBool("isRunning");
            // GetComponentsInChildren skips inactive children, so only the hero that
            // PlayerSelection shows is found. First needs that one hero to be active.
            var model = player.GetComponentsInChildren<Transform>().First(t => t.name.StartsWith("Hero")).name;
            text.Append($"\n{model} at ({heroX}, {heroZ}) facing {(player.MovingForward ? "+x" : "+z")}, {(running ? "running" : "standing")}");

            var map = new Dictionary<(int, int), char>();
            // IsActive drops as soon as a tile starts sinking, so the tile leaves the map at once.
            // Inactive children are not listed, so an obstacle shows over a gem, and a taken gem
            // shows as plain ground.
            foreach (var tile in Object.FindObjectsOfType<PathElement>().Where(pe => pe.IsActive))
            {
                var parts = tile.GetComponentsInChildren<Transform>().Select(t => t.name).ToList();
                var position = tile.transform.position;
                map[(Mathf.RoundToInt(position.x), Mathf.RoundToInt(position.z))] = parts.Contains("Obstacle") ? 'X' : parts.Contains("Gem") ? '*' : '#';
            }

            map[(heroX, heroZ)] = '@';
            // The map is a 9 by 9 window from 2 cells behind to 6 ahead on each axis, printed from
            // high z down. A hero at (0, 0) gets rows z = 6 to -2 and columns x = -2 to 6.
            for (var z = heroZ + 6; z >= heroZ - 2; z--)
            {
                text.Append('\n');
                for (var x = heroX - 2; x <= heroX + 6; x++)
                {
                    text.Append(map.TryGetValue((x, z), out var cell) ? cell : '.');
                }
            }

            return text.ToString();
        }

        private static void Press(string name)
        {
            // Only buttons on active objects are found, so a button on a closed panel is reported
            // as not showing. If several match, the first in creation order wins.
            var button = Object.FindObjectsOfType<ValratraButton>().FirstOrDefault(b => b.name == name);
            if (button == null)
            {
                Console.WriteLine("no button " + name + " shows");
                return;
            }

            button.OnPointerDown(new PointerEventData());
            button.OnPointerClick(new PointerEventData());
        }

        /// <summary>
        /// Gives each serialized Text, Image, Sprite and ValratraButton of the panel a placeholder
        /// named after its field; texts and images whose name starts with a button's go inside it.
        /// </summary>
        private static T Panel<T>(GameObject canvas) where T : ValratraPanel, new()
        {
            var panel = Child(canvas, typeof(T).Name).AddComponent<T>();
            var buttons = new Dictionary<string, GameObject>();
            // The sort key puts ValratraButton fields first (false sorts before true), so each
            // button exists before the texts and images that may be placed inside it.
            foreach (var field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic).OrderBy(f => f.FieldType != typeof(ValratraButton)))
            {
                var name = field.Name.TrimStart('_');
                // The parent is the first recorded button whose name starts the field name: a text
                // field _buyPrice would sit inside a button named buy. With no match, the child
                // goes on the panel.
                var parent = buttons.FirstOrDefault(b => name.StartsWith(b.Key)).Value ?? panel.gameObject;
                if (field.FieldType == typeof(ValratraButton))
                {
                    var button = Child(panel.gameObject, name.Replace("Button", ""));
                    button.AddComponent<Button>();
                    buttons[button.name] = button;
                    field.SetValue(panel, button.AddComponent<ValratraButton>());
                }
                else if (field.FieldType == typeof(Text))
                {
                    field.SetValue(panel, Child(parent, name).AddComponent<Text>());
                }
                else if (field.FieldType == typeof(Image))
                {
                    field.SetValue(panel, Child(parent, name).AddComponent<Image>());
                }
                else if (field.FieldType == typeof(Sprite))
                {
                    field.SetValue(panel, new Sprite { name = name });
                }
            }

            panel.gameObject.SetActive(false);
            return panel;
        }

        private static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }

        /// <summary>
        /// Arguments alternate field name and value, so their count must be even. Only non-public
        /// instance fields declared on the target's own type are found, because GetField does not
        /// return private fields of base classes.
        /// </summary>
        private static void Set(object target, params object[] fieldsAndValues)
        {
            for (var i = 0; i < fieldsAndValues.Length; i += 2)
            {
                target.GetType().GetField((string)fieldsAndValues[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, fieldsAndValues[i + 1]);
            }
        }
    }
}
