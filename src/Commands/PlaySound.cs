/*
 * Plays a named sound at a player's spot, finding the player by id or name and using a fixed
 * default sound when no name is given.
 */
using MischiefMaker.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MischiefMaker.Commands
{
    public class PlaySound : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Play a sound at a player's location.";
        }

        public override string GetHelp()
        {
            return "Play a sound at a player's location." +
               "\nUsage:" +
               "\n mm-ps <PlayerId> <SoundName>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-ps", String.Empty };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0)
            {
                SdtdConsole.Instance.Output("MMLog: Play sound failed. Invalid number of arguments.");
                return;
            }

            string playerId = _params[0];
            // '+' stands in for spaces, since a space would split the argument.
            string soundName = _params.Count > 1 ? _params[1].Replace("+", " ") : "zombiefemalescoutalert";

            ClientInfo client = ConsoleHelper.ParseParamIdOrName(playerId);
            if (client == null)
            {
                SdtdConsole.Instance.Output("MMLog: Unable to play sound. Player ({0}) not recognized.", playerId);
                return;
            }

            GameManager.Instance.World.Players.dict.TryGetValue(client.entityId, out EntityPlayer player);
            if (player == null)
            {
                SdtdConsole.Instance.Output("MMLog: Unable to play sound. Player ({0}) not found.", playerId);
                return;
            }
            // The position is shifted by the player's velocity as returned by
            // GetVelocityPerSecond, so the sound is placed about one second ahead along the
            // player's path.
            Vector3 pos = player.position + player.GetVelocityPerSecond();
            GameManager.Instance.PlaySoundAtPositionServer(pos, soundName, AudioRolloffMode.Linear, 0);
        }
    }
}
