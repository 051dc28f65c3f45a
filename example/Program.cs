/*
 * Runs the game from a text script with no player. Main builds the scene once through Start, then
 * hands each input line to Run. Run picks a command by its first word and, for every command
 * except wait and an empty line, ends with one more 60 Hz frame. The commands fake player input:
 * taps, toggles and dropdown choices. They can also call any public method by reflection, or send
 * the ball the trigger and collision messages of a swish, a rim shot or a ground hit. Show and
 * Print write out what is visible. Scene.FullScreenButtons, filled by Scene.Build, decides where a
 * tap lands.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// The start: builds the scene, then reads commands, one a line, from standard input or from the
/// file named as the argument, and runs one frame after each.
/// </summary>
public static class Program
{
    /// <summary>
    /// One frame at 60 frames per second. It is the step used after the build, after each command
    /// and by ThroughHoop's rim wait.
    /// </summary>
    const float FrameTime = 1f / 60f;

    public static void Main(string[] args)
    {
        Start();
        // With a path argument the script comes from that file, otherwise from standard input. The
        // loop ends at the end of the stream.
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            // An exception from one command is printed with its type name and message, and the
            // loop goes on to the next line. A failing command skips the frame at the end of Run.
            // Start is outside this try, so a failing build ends the program.
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
            }
        }
    }

    public static void Start()
    {
        Scene.Build();
        // The built scene gets one frame before the first command is read.
        Engine.Frame(FrameTime);
    }

    public static void Run(string line)
    {
        // Splitting into at most three words keeps everything after the second word in words[2],
        // spaces included. For example "call UIManager.Foo a b" gives "a b" as one argument. A
        // blank line gives no words and no frame.
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        switch (words[0])
        {
            case "wait":
                // "wait 1.5" runs round(1.5 × 60) = 90 frames of 1/60 s. "wait 1.5 30" runs 45
                // frames of 1/30 s. The seconds use the invariant culture, so the decimal
                // separator is always a dot. A zero or negative product runs no frames, and wait
                // returns without the closing frame.
                int fps = words.Length > 2 ? int.Parse(words[2]) : 60;
                for (int i = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) * fps); i > 0; i--)
                    Engine.Frame(1f / fps);
                return;
            case "tap":
                // A tap goes to the first registered full-screen button that is active in the
                // hierarchy and enabled. The order is game over, challenge success, challenge
                // failed, pause. Only when none of them is showing does the engine get a plain
                // tap.
                Button screen = Scene.FullScreenButtons.Find(b => b.gameObject.activeInHierarchy && b.enabled);
                if (screen != null)
                    screen.onClick.Invoke();
                else
                    Engine.Tap();
                break;
            // The optional third word becomes the single argument. Without it the argument is
            // null, and Call then looks for a method with no parameters.
            case "call": Call(words[1], words.Length > 2 ? words[2] : null); break;
            case "toggle":
                Toggle toggle = Named<Toggle>(words[1]);
                toggle.isOn = !toggle.isOn;
                break;
            case "select": Named<Dropdown>(words[1]).value = int.Parse(words[2]); break;
            case "swish": ThroughHoop(false); break;
            case "rim": ThroughHoop(true); break;
            case "ground":
                var ball = Engine.FindAll<Ball>()[0];
                // The first ball is reported to the Ground as a collision with the ball's own
                // collider. The ball is not moved.
                Engine.FindAll<Ground>()[0].gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(ball.GetComponent<Collider2D>()));
                break;
            case "show": Show(); break;
            default: Console.WriteLine("unknown command: " + words[0]); break;
        }
        // This frame also follows an unknown command, after its message has been printed.
        Engine.Frame(FrameTime);
    }

    /// <summary>
    /// "Type[#N].Method": the public method of the N-th active component of that type.
    /// </summary>
    static void Call(string target, string argument)
    {
        // "Hoop#2.Reset" splits at the last dot into type "Hoop", index 2 and method "Reset".
        // Without "#N" the index is 1. The type is looked up in GameManager's assembly by its full
        // name. A target with no dot fails in Substring, and Main reports the failure.
        int dot = target.LastIndexOf('.');
        string[] typeAndIndex = target.Substring(0, dot).Split('#');
        Type type = typeof(GameManager).Assembly.GetType(typeAndIndex[0]) ?? throw new InvalidOperationException("no type " + typeAndIndex[0]);
        int index = typeAndIndex.Length > 1 ? int.Parse(typeAndIndex[1]) : 1;
        // Every component that Engine.FindAll returns and that is an instance of the type is a
        // candidate, subclasses included. The index counts from 1. An index above the count throws
        // the "no active" error.
        var found = Engine.FindAll<Component>().FindAll(type.IsInstanceOfType);
        Component component = found.Count >= index ? found[index - 1] : throw new InvalidOperationException("no active " + target.Substring(0, dot));
        int count = argument == null ? 0 : 1;
        // The first public method, static or instance, inherited or declared, is taken if it has
        // the right name and the right parameter count: zero without an argument, one with one.
        // Convert.ChangeType turns the text into that parameter's type, so "3" becomes an int for
        // an int parameter.
        foreach (MethodInfo method in type.GetMethods())
        {
            ParameterInfo[] parameters = method.GetParameters();
            if (method.Name == target.Substring(dot + 1) && parameters.Length == count)
            {
                object[] values = count == 0 ? new object[0] : new[] { Convert.ChangeType(argument, parameters[0].ParameterType, CultureInfo.InvariantCulture) };
                try
                {
                    method.Invoke(component, values);
                }
                catch (TargetInvocationException e)
                {
                    // Rethrowing the inner exception keeps its own stack trace and type, so Main
                    // prints what the method threw, not TargetInvocationException.
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return;
            }
        }
        throw new InvalidOperationException("no method " + target);
    }

    static T Named<T>(string name) where T : Component
    {
        // Matches the GameObject name exactly. When several active objects share a name, the first
        // in FindAll order wins.
        return Engine.FindAll<T>().Find(item => item.name == name) ?? throw new InvalidOperationException("no active " + typeof(T).Name + " named " + name);
    }

    /// <summary>
    /// The hoop that the ball can score in: handed out and not yet sliding out.
    /// </summary>
    public static Hoop HoopInPlay()
    {
        // activeSelf checks only the border collider's own object, not its parents. Gives null
        // when no hoop qualifies, and ThroughHoop turns that into an error.
        return Engine.FindAll<Hoop>().Find(h => h.IsHoopActive && h.references.hoopBorderCollider.activeSelf);
    }

    /// <summary>
    /// The falling ball passes through the hoop that is in play; with rim, it hits the panel first,
    /// more than its perfect-shot delay before.
    /// </summary>
    static void ThroughHoop(bool rim)
    {
        Ball ball = Engine.FindAll<Ball>()[0];
        Hoop hoop = HoopInPlay() ?? throw new InvalidOperationException("no hoop in play");
        Collider2D zone = null, enter = null, panel = null;
        // Finds the three tagged colliders among the hoop and its children. If a tag occurs twice
        // the last one wins. A missing tag leaves null, which is then sent as the message
        // argument.
        foreach (var collider in hoop.GetComponentsInChildren<Collider2D>())
        {
            if (collider.CompareTag("HoopZone")) zone = collider;
            if (collider.CompareTag("HoopEnter")) enter = collider;
            if (collider.CompareTag("HoopPanel")) panel = collider;
        }
        Rigidbody2D body = ball.references.rigid2d;
        // The ball is placed one unit above the hoop and falls at 2 units per second. The messages
        // then come in the order of a real swish: enter the zone, enter and leave the entry
        // trigger, leave the zone.
        ball.transform.position = hoop.transform.position + new Vector3(0f, 1f, 0f);
        body.velocity = new Vector2(0f, -2f);
        ball.gameObject.SendMessage("OnTriggerEnter2D", zone);
        if (rim)
        {
            ball.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(panel));
            // Runs frames until more than the perfect-shot delay plus 0.05 s has passed. For a 0.2
            // s delay that is about 16 frames, so the shot lands too late to count as perfect.
            for (float t = 0f; t <= ball.references.perfectShotDelay + 0.05f; t += FrameTime)
                Engine.Frame(FrameTime);
            // The frames run in between, so the downward speed is set again before the entry
            // messages arrive.
            body.velocity = new Vector2(0f, -2f);
        }
        ball.gameObject.SendMessage("OnTriggerEnter2D", enter);
        ball.gameObject.SendMessage("OnTriggerExit2D", enter);
        ball.gameObject.SendMessage("OnTriggerExit2D", zone);
    }

    /// <summary>
    /// What a player sees: the active UI, one object a line by name with what it holds; the ball;
    /// the background colour; bloom and vignette.
    /// </summary>
    static void Show()
    {
        // Prints the UI tree first, then the debug window, then one line per ball, the background
        // colour, and bloom and vignette intensity to at most two decimals.
        Print(UIManager.instance.transform, 0);
        Print(DebugManager.instance.transform, 0);
        foreach (Ball ball in Engine.FindAll<Ball>())
        {
            SpriteRenderer sprite = ball.GetComponent<BallSkin>().references.spriteRenderer;
            Console.WriteLine("ball " + sprite.sprite.name + " " + sprite.color);
        }
        Console.WriteLine("background " + DebugManager.instance.references.backgroundCamera.backgroundColor);
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "bloom {0:0.##} vignette {1:0.##}",
            UIManager.instance.references.bloomProfile.bloom.settings.bloom.intensity,
            UIManager.instance.references.globalProfile.vignette.settings.intensity));
    }

    static void Print(Transform t, int depth)
    {
        CanvasGroup group = t.GetComponent<CanvasGroup>();
        // An inactive object, or one whose own CanvasGroup has alpha 0 or less, is skipped
        // together with its whole subtree, because the return comes before the recursion.
        if (!t.gameObject.activeInHierarchy || (group != null && group.alpha <= 0f))
            return;
        // Each level of depth adds two spaces of indent.
        string line = new string(' ', depth * 2) + t.name;
        Text text = t.GetComponent<Text>();
        if (text != null && text.text != null)
            line += " \"" + text.text.Replace("\n", "\\n") + "\"";
        Image image = t.GetComponent<Image>();
        if (image != null && image.sprite != null)
            line += " sprite " + image.sprite.name;
        // Fill is printed only below 1. For example 0.5 prints " fill 0.5".
        if (image != null && image.fillAmount < 1f)
            line += string.Format(CultureInfo.InvariantCulture, " fill {0:0.##}", image.fillAmount);
        // Compares the printed forms, so a colour that differs from white only below the printed
        // precision counts as white.
        if (image != null && image.color.ToString() != Color.white.ToString())
            line += " colour " + image.color;
        Toggle toggle = t.GetComponent<Toggle>();
        if (toggle != null)
            line += toggle.isOn ? " on" : " off";
        // Every visited transform must be a RectTransform. A plain Transform in the tree throws
        // InvalidCastException here.
        RectTransform rect = (RectTransform)t;
        // An object anchored to the left edge at full height is treated as a bar, and its
        // anchorMax.x is printed as its width fraction. Scene's timerBar, anchored from (0, 0) to
        // (1, 1), prints " bar 1".
        if (rect.anchorMax.y == 1f && rect.anchorMin.x == 0f)
            line += string.Format(CultureInfo.InvariantCulture, " bar {0:0.##}", rect.anchorMax.x);
        Console.WriteLine(line);
        for (int i = 0; i < t.childCount; i++)
            Print(t.GetChild(i), depth + 1);
    }
}
