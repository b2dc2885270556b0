/*
 * Console command mm-say posts a chat message prefixed "MM:" inside a colour tag, either to
 * everyone or as a whisper to the listed players. A player list of exactly "0" sends a global
 * message. Any other list is split on commas and each entry becomes an id in the whisper recipient
 * list.
 */
using System;
using System.Collections.Generic;

namespace MischiefMaker.Commands
{
    public class SendMessage : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Send a message to send under the name MM.";
        }

        public override string GetHelp()
        {
            return "Send a message to send under the name MM.\n" +
                "Usage:\n" + 
                "  mm-say <PlayerIds> <Message> <DefaultColor>";
        }

        protected override string[] getCommands()
        {
            return new string[] {
                "mm-say",
                string.Empty
            };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count < 2)
            {
                SdtdConsole.Instance.Output("MMLog: Send message failed. Invalid number of arguments.");
                return;
            }

            string playerIds = _params[0];
            string message = _params[1];
            // The colour is a hex code placed in the opening tag and defaults to white; "[-]"
            // closes it. E.g. colour FF0000 and message "hi" give "[FF0000]MM: hi[-]".
            string color = (_params.Count > 2) ? _params[2] : "FFFFFF";

            if (playerIds.Equals("0"))
            {
                GameManager.Instance.ChatMessageServer(null, EChatType.Global, -1, "[" + color + "]MM: " + message + "[-]", null, false, null);
                return;
            }

            List<int> chatTo = new List<int>();
            foreach (string playerId in playerIds.Split(','))
            {
                // Unlike the other commands, entries go through MMUtils.ParseInt rather than a
                // ConsoleHelper lookup, so they are not resolved as player names here.
                chatTo.Add(Common.MMUtils.ParseInt(playerId));
            }
            GameManager.Instance.ChatMessageServer(null, EChatType.Whisper, -1, "[" + color + "]MM: " + message + "[-]", null, false, chatTo);
        }
    }
}
