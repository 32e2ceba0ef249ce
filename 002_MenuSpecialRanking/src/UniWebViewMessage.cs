using UnityEngine;
using System.Collections.Generic;

public struct UniWebViewMessage {
    public UniWebViewMessage(string rawMessage) : this() {
        this.rawMessage = rawMessage;
        string[] splittedMessage = rawMessage.Split(new string[] { "://" }, System.StringSplitOptions.None);
        if (splittedMessage.Length >= 2) {
            scheme = splittedMessage[0];
            string possiblePath = string.Empty;
            // Later pieces are joined back without "://", so a second "://" inside the path is
            // dropped.
            for (var i = 1; i < splittedMessage.Length; i++) {
                possiblePath += splittedMessage[i];
            }

            var actionSplittedMessage = possiblePath.Split(new char[] { '?' });
            // Only the text before the first '?' is the path, so "a/b/?x=1" gives the path "a/b".
            path = actionSplittedMessage[0].TrimEnd(new char[] { '/' }); ;

            args = new Dictionary<string, string>();
            if (actionSplittedMessage.Length > 1) {
                var query = actionSplittedMessage[1];
                foreach (var pair in query.Split(new char[] { '&' })) {
                    var arg = pair.Split(new char[] { '=' });
                    // Pairs without '=' are skipped, text after a second '=' is lost, and a
                    // repeated key keeps its last value.
                    if (arg.Length > 1) {
                        args[arg[0]] = WWW.UnEscapeURL(arg[1]);
                    }
                }
            }
        } else {
            // On this path scheme, path and args stay null, because this() zeroed them.
            Debug.LogError("Bad url scheme. Can not be parsed to UniWebViewMessage: " + rawMessage);
        }
    }

    public string rawMessage { get; private set; }
    public string scheme { get; private set; }
    public string path { get; private set; }
    public Dictionary<string, string> args { get; private set; }
}
