/*
 * Turns a player by a number of degrees. An optional third argument also moves them that many
 * units along their current facing. The player is then teleported through a network package sent
 * to their client. The move is adjusted so it does not end inside a trader area or inside a solid
 * block.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using MischiefMaker.Common;

namespace MischiefMaker.Commands
{
    class RotatePlayer : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Rotate the player.";
        }

        public override string GetHelp()
        {
            return "Rotate the player." +
                "\nmm-rp <PlayerId> <RotationInDegrees>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-rp" };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count < 2)
            {
                SdtdConsole.Instance.Output("MMLog: Rotate player failed. Invalid number of arguments.");
                return;
            }

            // valid player param
            ClientInfo cInfo = ConsoleHelper.ParseParamIdOrName(_params[0]);
            if (cInfo == null)
            {
                SdtdConsole.Instance.Output("MMLog: Rotate player failed. Invalid player ID ({0})", _params[0]);
                return;
            }

            GameManager.Instance.World.Players.dict.TryGetValue(cInfo.entityId, out EntityPlayer player);
            if (player == null)
            {
                SdtdConsole.Instance.Output("MMLog: Rotate player failed. Invalid player ID ({0})", _params[0]);
                return;
            }

            // Only yaw is kept, so pitch and roll are reset. The degree argument is added: a yaw
            // of 90 with 45 gives 135, and text that does not parse adds 180.
            Vector3 changedRotation = new Vector3(0, player.rotation.y, 0);
            Vector3 originalPosition = player.position;
            Vector3 position = originalPosition;

            changedRotation.y += MMUtils.ParseInt(_params[1], 180);

            // With no distance, or a distance of 0, the position stays as it is and only the
            // rotation changes.
            int distanceToMove = (_params.Count >= 3) ? MMUtils.ParseInt(_params[2], 0) : 0;
            if (distanceToMove != 0)
            {
                double radians = MMUtils.ConvertRotation(player.rotation.y, false);
                Vector3 playerMotion = player.GetVelocityPerSecond();
                // The step uses the facing before the turn and adds the player's per-second
                // velocity. The result is rounded to whole coordinates.
                position.x = (int)Math.Round(position.x + (float)(Math.Cos(radians) * distanceToMove) + playerMotion.x);
                position.z = (int)Math.Round(position.z + (float)(Math.Sin(radians) * distanceToMove) + playerMotion.z);

                var direction = position - originalPosition;
                // Steps outward one unit at a time along the move direction until the position is
                // no longer inside a trader area.
                while (GameManager.Instance.World.IsWithinTraderArea(World.worldToBlockPos(position)))
                {
                    position += direction.normalized;
                }

                position.y = Math.Max(position.y, GameManager.Instance.World.GetTerrainHeight((int)position.x, (int)position.z));
                Vector3i pos = new Vector3i(position);
                BlockValue block = GameManager.Instance.World.GetBlock(pos);
                // Starts no lower than terrain height and climbs until the block is air, so the
                // player lands on top of anything built there.
                while (!block.Equals(BlockValue.Air))
                {
                    pos.y += 1;
                    block = GameManager.Instance.World.GetBlock(pos);
                }
                position.y = pos.y;
            }

            if (player != null && player.AttachedToEntity != null)
            {
                player.SendDetach();
                player.AttachedToEntity = null;
            }

            NetPackageTeleportPlayer netPackageTeleportPlayer = NetPackageManager
                .GetPackage<NetPackageTeleportPlayer>()
                .Setup(position, changedRotation);
            if (cInfo != null)
            {
                cInfo.SendPackage(netPackageTeleportPlayer);
            }
        }
    }
}
