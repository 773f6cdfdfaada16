// The host's part of playing the game: builds the scene, then reads one command a line from standard
// input, as a player would act on Unity's screen: show, click PATH, drag I DX DY, swipe PATH DX,
// wait S. It ends at the end of input or when the game calls Application.Quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Host
{
    static readonly List<AbstractMoveableObject> shown = new List<AbstractMoveableObject>();

    public static void Main()
    {
        GameScene.Build();
        string line;
        while (!Application.hasQuit && (line = Console.ReadLine()) != null)
            Run(line, Console.Out);
    }

    public static void Run(string line, TextWriter output)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words.FirstOrDefault())
            {
                case null:
                    break;
                case "show" when words.Length == 1:
                    shown.Clear();
                    foreach (var root in Loop.roots)
                        Show(root.transform, root.name, output);
                    break;
                case "click" when words.Length == 2:
                    var button = Find(words[1])?.GetComponent<Button>();
                    if (button == null)
                        output.WriteLine($"no button at {words[1]}");
                    else if (!button.gameObject.activeInHierarchy || !button.enabled || !button.interactable)
                        output.WriteLine($"{words[1]} cannot be pressed now");
                    else
                        button.onClick.Invoke();
                    break;
                case "drag" when words.Length == 4:
                    var index = int.Parse(words[1]);
                    if (index < 0 || index >= shown.Count || !shown[index].gameObject.activeInHierarchy)
                    {
                        output.WriteLine($"no ball {index} in the last show");
                        break;
                    }
                    Input.SetAxis("Mouse X", Number(words[2]));
                    Input.SetAxis("Mouse Y", Number(words[3]));
                    shown[index].gameObject.SendMessage("OnMouseDrag");
                    break;
                case "swipe" when words.Length == 3:
                    var data = new PointerEventData { delta = new Vector2(Number(words[2]), 0) };
                    if (Find(words[1])?.GetComponent<IDragHandler>() is not { } handler)
                        output.WriteLine($"nothing to swipe at {words[1]}");
                    else
                    {
                        handler.OnDrag(data);
                        (handler as IEndDragHandler)?.OnEndDrag(data);
                    }
                    break;
                case "wait" when words.Length == 2:
                    Loop.Play(Number(words[1]));
                    break;
                default:
                    output.WriteLine($"cannot read: {line}");
                    break;
            }
        }
        catch (FormatException)
        {
            output.WriteLine($"cannot read: {line}");
        }
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>Names from a root object, joined by /; a number picks a child by index.</summary>
    static Transform Find(string path)
    {
        var names = path.Split('/');
        var found = Loop.roots.FirstOrDefault(root => root.name == names[0])?.transform;
        foreach (var name in names.Skip(1))
            found = found == null ? null : !int.TryParse(name, out var i) ? found.Find(name) : i < found.childCount ? found.GetChild(i) : null;
        return found;
    }

    /// <summary>
    /// Prints the active texts, the images that have a sprite, and the balls and ice with the index
    /// that drag takes and their cell. A child whose name a sibling shares is named by its index.
    /// </summary>
    static void Show(Transform item, string path, TextWriter output)
    {
        if (!item.gameObject.activeSelf) return;
        if (item.GetComponent<Text>() is { enabled: true } text)
            output.WriteLine($"{path}: {text.text}");
        if (item.GetComponent<Image>() is { enabled: true, sprite: not null } image)
            output.WriteLine($"{path}: [{image.sprite.name}]");
        if (item.GetComponent<AbstractMoveableObject>() is (Ball or Ice) and var o)
        {
            var xx = Camera.main.GetComponent<AbstractGame>().xx;
            var cell = o.pos < 0 ? "off the board" : $"({o.pos % xx},{o.pos / xx})";
            output.WriteLine($"{shown.Count}: {(o is Ball ball ? $"ball {ball.num}" : "ice")} at {cell} pos {o.pos} active {o.active}");
            shown.Add(o);
        }
        for (var i = 0; i < item.childCount; i++)
        {
            var child = item.GetChild(i);
            var shared = Enumerable.Range(0, item.childCount).Count(k => item.GetChild(k).name == child.name) > 1;
            Show(child, $"{path}/{(shared ? i.ToString() : child.name)}", output);
        }
    }
}
