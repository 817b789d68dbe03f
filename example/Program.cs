// The host's part: starts at "Menu", reads commands from standard input, one a line, runs the
// frames and shows the scene as text.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public const string Help = "commands: mouse X Y | hold left|right|up|down | release left|right|up|down | "
            + "click left|right | space | escape | r | frames N | seconds S | show | quit";

        public static void Main()
        {
            Start();
            Console.WriteLine(Help);
            Console.WriteLine("scene: " + Engine.sceneName);
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Run(line, Console.Out);
            }
        }

        // The random numbers are seeded, so that the same commands play the same round.
        public static void Start()
        {
            UnityEngine.Random.InitState(1);
            Scenes.Register();
            Engine.Start("Menu");
        }

        /// <summary>Carries out one command; what it shows, sounds and scene changes go to output.</summary>
        public static void Run(string line, TextWriter output)
        {
            string[] words = line.Trim().ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) return;
            string scene = Engine.sceneName;
            int frames = 0;
            switch (words[0])
            {
                case "mouse":
                    Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                    break;
                case "hold":
                case "release":
                    float value = words[0] == "hold" ? 1 : 0;
                    switch (words[1])
                    {
                        case "left": Input.SetAxis("Horizontal", -value); break;
                        case "right": Input.SetAxis("Horizontal", value); break;
                        case "up": Input.SetAxis("Vertical", value); break;
                        case "down": Input.SetAxis("Vertical", -value); break;
                        default: output.WriteLine(Help); break;
                    }
                    break;
                case "click":
                    Input.PressMouseButton(words[1] == "right" ? 1 : 0);
                    frames = 1;
                    break;
                case "space":
                    Input.PressButton("Jump");
                    frames = 1;
                    break;
                case "escape":
                    Input.PressButton("Cancel");
                    frames = 1;
                    break;
                case "r":
                    Input.PressKey(KeyCode.R);
                    frames = 1;
                    break;
                case "frames":
                    frames = (int)Number(words[1]);
                    break;
                case "seconds":
                    frames = (int)Math.Round(Number(words[1]) / Time.deltaTime);
                    break;
                case "show":
                    Show(output);
                    break;
                default:
                    output.WriteLine(Help);
                    break;
            }
            for (int i = 0; i < frames; i++)
            {
                Engine.Frame();
                foreach (string sound in Engine.TakeSounds()) output.WriteLine($"sound: {sound} at {Time.time:0.00} s");
                if (Engine.sceneName != scene) output.WriteLine("scene: " + (scene = Engine.sceneName));
            }
        }

        // Each active object with a sprite, back to front, and each character's health.
        private static void Show(TextWriter output)
        {
            output.WriteLine($"scene {Engine.sceneName}, {Time.time:0.00} s, screen {Screen.width}x{Screen.height}, mouse {(Vector2)Input.mousePosition}"
                + (Camera.main ? $", camera {(Vector2)Camera.main.transform.position}" : ""));
            foreach (SpriteRenderer sprite in Engine.Active<SpriteRenderer>().Where(s => s.sprite != null).OrderBy(s => s.sortingOrder))
            {
                Vector3 position = sprite.transform.position;
                string line = $"  {sprite.gameObject.name,-16} ({position.x,6:0.00}, {position.y,6:0.00})  {sprite.sprite.name,-14}"
                    + $" alpha {Math.Clamp(sprite.color.a, 0, 1):0.00}  order {sprite.sortingOrder,5}";
                Animator animator = sprite.GetComponent<Animator>();
                if (animator != null)
                {
                    line += "  anim " + string.Join(" ", new[] { animator.lastTrigger }.Concat(animator.trueBools).Where(s => s != null));
                    if (animator.speed != 1) line += $" x{animator.speed:0.00}";
                }
                Character character = sprite.GetComponent<Character>();
                if (character != null) line += $"  health {character.health}" + (character.isDead ? " dead" : "");
                output.WriteLine(line);
            }
        }

        private static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
    }
}
