// The host's part: loads the example's scene, then takes the player's typed commands in place of
// the buttons, the name field and the mouse, and prints the screen after each.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Walks the hierarchy depth-first in child order and prints one line per Text, InputField or
    /// Slider found, so an object carrying two of them prints two lines.
    /// </summary>
    static void Print(Transform t)
    {
        // An inactive object ends the walk for its whole subtree, so hidden panels print nothing.
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        if (t.GetComponent<Text>())
        {
            Console.WriteLine("| " + t.name + ": " + t.GetComponent<Text>().text);
        }
        if (t.GetComponent<InputField>())
        {
            Console.WriteLine("| " + t.name + ": " + t.GetComponent<InputField>().text);
        }
        if (t.GetComponent<Slider>())
        {
            Console.WriteLine("| " + t.name + ": " + t.GetComponent<Slider>().value);
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Print(t.GetChild(i));
        }
    }

    static void Main()
    {
        Host.Load(Scene.Build);
        Print(Scene.Canvas);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // The line splits at the first space only. "wait 1.5" gives "wait" and "1.5", a name
            // keeps its inner spaces, and a line with no space gets an empty argument.
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? "" : line.Substring(space + 1);
            switch (command)
            {
                case "name":
                    // The text is set before the handler is called, standing in for the field's
                    // own change event.
                    Scene.UI._nickname.text = argument;
                    Scene.UI.ChangedNickname();
                    break;
                case "left":
                    Scene.UI.LeftButton();
                    break;
                case "right":
                    Scene.UI.RightButton();
                    break;
                case "play":
                    Scene.UI.PlayButton();
                    break;
                case "again":
                    Scene.UI.AgainButton();
                    break;
                case "press":
                    // Press, release and move only change the input state, and nothing reacts
                    // until a wait runs frames.
                    Host.Press();
                    break;
                case "release":
                    Host.Release();
                    break;
                case "move":
                    // The invariant culture reads "0.5" the same on every machine. An empty or
                    // malformed argument throws and ends the program.
                    Host.Move(float.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                case "wait":
                    // Runs a whole number of frames: the time divided by the frame length,
                    // rounded. A time under half a frame runs none.
                    Host.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                default:
                    Console.WriteLine("Unknown command: " + line);
                    continue;
            }
            Print(Scene.Canvas);
        }
    }
}
