// Stand-ins for the Asset Store plug-ins the scripts use: deep links and the folder dialog, with the
// host in the system's place. SimpleJSON is named by a script and nothing of it is used.
using System;
using System.Linq;

namespace ImaginationOverflow.UniversalDeepLinking
{
    public class LinkActivation
    {
        public string Uri { get; }
        public LinkActivation(string uri) { Uri = uri; }
    }

    public delegate void LinkActivationHandler(LinkActivation linkActivation);

    public class DeepLinkManager
    {
        public static DeepLinkManager Instance { get; } = new DeepLinkManager();

        /// <summary>The link the program was started with: a command-line argument holding "://".</summary>
        readonly string startLink = Environment.GetCommandLineArgs().Skip(1).FirstOrDefault(a => a.Contains("://"));
        LinkActivationHandler handlers;

        /// <summary>The start link goes to each handler as it subscribes.</summary>
        public event LinkActivationHandler LinkActivated
        {
            add { handlers += value; if (startLink != null) value(new LinkActivation(startLink)); }
            remove { handlers -= value; }
        }

        /// <summary>For the host: a link handed over while the program runs.</summary>
        public void Activate(string uri) { handlers?.Invoke(new LinkActivation(uri)); }
    }
}

namespace PygmyMonkey.FileBrowser
{
    public static class FileBrowser
    {
        static Action<bool, string> pending;

        public static void OpenFolderPanel(string title, string startPath, string filter, Action<bool, string> callback)
        {
            Console.WriteLine("Folder dialog: " + title + " (" + startPath + ")");
            pending = callback;
        }

        /// <summary>For the host: the folder the user gave; none cancels.</summary>
        public static void Answer(string path)
        {
            var callback = pending;
            pending = null;
            callback?.Invoke(string.IsNullOrEmpty(path), path);
        }
    }
}

namespace SimpleJSON { internal class JSONNode { } }
