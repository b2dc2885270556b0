/*
 * Console command mm-de removes one entity from the world by its numeric id. Execute removes the
 * entity with the Unloaded reason. If a second argument is given, it then echoes that argument as
 * an MMDespawn line; without one, a successful removal prints nothing.
 */
using System;
using System.Collections.Generic;
using MischiefMaker.Common;

namespace MischiefMaker.Commands
{
    public class DespawnEntity : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Despawn an entity in the world.";
        }

        public override string GetHelp()
        {
            return "Despawn an entity in the world.\n" +
                "Usage:\n" +
                "   mm-de <EntityId> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[] {
                "mm-de",
                String.Empty
            };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count == 0) {
                SdtdConsole.Instance.Output("MMLog: Despawn failed. EntityId not specified");
                return;
            }

            int entityId = MMUtils.ParseInt(_params[0], 0);
            // The fallback of 0 marks a parse failure, so an id of 0 is refused in the same way as
            // a non-numeric one.
            if (entityId == 0) {
                SdtdConsole.Instance.Output("MMLog: Despawn failed. Invalid entityId ({0})", _params[0]);
                return;
            }

            GameManager.Instance.World.RemoveEntity(entityId, EnumRemoveEntityReason.Unloaded);

            string sessionId = (_params.Count > 1) ? _params[1] : null;

            if (sessionId != null)
            {
                SdtdConsole.Instance.Output("MMDespawn: {0}", sessionId);
            }
        }
    }
}
