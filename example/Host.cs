// The host: it plays Unity's part. It starts the player on the menu scene, with the page URL and
// the save file it is given and the game's web server stand-in behind HTTP, and it carries out
// the commands of a session, one a line: wait SECONDS, down KEY, up KEY, click NAME, hover NAME,
// screen and quit.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using PreviewLabs;
using UnityEngine;

public class Host
{
    public const string DefaultUrl = "http://www.racing-fans.example/play/index.html";

    static GameServer server;

    /// <summary>Starts the game afresh, as the web player does when the page opens.</summary>
    public Host(string pageUrl, string saveFile, TextWriter output)
    {
        if (server == null)
        {
            server = new GameServer(Path.Combine(AppContext.BaseDirectory, "GameServer", "BlockedSites.json"));
            HttpClient.DefaultProxy = new WebProxy(server.Address);
        }
        Player.Reset();
        Player.Output = output;
        SaveManager.FilePath = saveFile;
        Application.absoluteURL = pageUrl;
        Application.srcValue = "game.unity3d";
        Application.dataPath = pageUrl.Substring(0, pageUrl.LastIndexOf('/'));
        Scenes.Register();
        Player.Start();
    }

    public bool HasQuit { get { return Player.HasQuit; } }

    /// <summary>Carries out one command; false once the game has quit.</summary>
    public bool Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "":
                break;
            case "wait":
                Player.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "down":
                Input.Press(Enum.Parse<KeyCode>(argument, true));
                break;
            case "up":
                Input.Release(Enum.Parse<KeyCode>(argument, true));
                break;
            case "click":
            case "hover":
                dfControl control = Player.Objects.Select(o => o.GetComponent<dfControl>()).FirstOrDefault(c => c != null && c.name == argument);
                bool taken = control != null && (words[0] == "click" ? control.DoClick() : control.DoHover());
                if (!taken) Player.Output.WriteLine(argument + ": no visible, enabled control to " + words[0]);
                break;
            case "screen":
                PrintScreen();
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                Player.Output.WriteLine("unknown command: " + line);
                break;
        }
        return !Player.HasQuit;
    }

    /// <summary>Each visible GUI control with its text or value, then each active renderer's material.</summary>
    void PrintScreen()
    {
        TextWriter o = Player.Output;
        o.WriteLine("-- screen --");
        foreach (GameObject go in Player.Objects)
        {
            dfControl c = go.GetComponent<dfControl>();
            if (c != null && c.IsVisible)
            {
                string value = c is dfLabel ? "\"" + ((dfLabel)c).Text + "\""
                    : c is dfButton ? "\"" + ((dfButton)c).Text + "\""
                    : c is dfCheckbox ? (((dfCheckbox)c).IsChecked ? "[x] " : "[ ] ") + ((dfCheckbox)c).Text
                    : c is dfProgressBar ? ((dfProgressBar)c).Value.ToString("0.00")
                    : c is dfRadialSprite ? ((dfRadialSprite)c).FillAmount.ToString("0.00")
                    : "";
                o.WriteLine(c.GetType().Name.Substring(2).ToLowerInvariant() + " " + c.name + (value == "" ? "" : " " + value) + (c.IsEnabled ? "" : " (disabled)"));
            }
            Renderer r = go.GetComponent<Renderer>();
            if (r != null && r.enabled)
            {
                o.WriteLine("renderer " + go.name + ": " + (r.material == null ? "none" : r.material.name));
            }
        }
        o.WriteLine("-- end --");
    }
}
