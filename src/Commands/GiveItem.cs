/*
 * Console command mm-giveitem, also called mm-gi, hands one or more items to a connected player.
 * Execute resolves the player by id or name, checks HasMMBuff, then walks a comma-separated list
 * of code:count:quality entries. Each known item is spawned as a short-lived item entity at the
 * player, a collect package for it is sent to that player's client, and the entity is removed
 * again. Unknown codes are gathered and reported together after the loop, so one bad code does not
 * stop the others.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MischiefMaker.Common;

namespace MischiefMaker.Commands
{
    public class GiveItem : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Put an item in target player's inventory";
        }

        public override string GetHelp()
        {
            return "Put an item in target player's inventory\n" +
                "Usage:\n" +
                "   mm-giveitem <PlayerNameOrID> <ItemDefinition> <TransactionId>";
        }

        protected override string[] getCommands()
        {
            return new string[] {
                "mm-giveitem",
                "mm-gi",
                String.Empty
            };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count < 2)
            {
                SdtdConsole.Instance.Output("MMLog: Give item failed. Invalid number of arguments.");
                return;
            }

            string playerId = _params[0];
            string definition = _params[1];
            string sessionId = (_params.Count > 2) ? _params[2] : null;
            
            ClientInfo clientInfo = ConsoleHelper.ParseParamIdOrName(playerId, true, false);
            if (clientInfo == null)
            {
                SdtdConsole.Instance.Output("MMLog: Give item failed. Player ({0}) not recognized.", playerId);
                return;
            }

            // A recognised client can still lack a player entity in the world, so this lookup is
            // checked separately.
            GameManager.Instance.World.Players.dict.TryGetValue(clientInfo.entityId, out EntityPlayer entityPlayer);
            if (entityPlayer == null)
            {
                SdtdConsole.Instance.Output("MMLog: Give item failed. Player ({0}) not found.", playerId);
                return;
            }

            // Without the buff the command stops before any item is made, and the 1001 reply
            // carries the session id even when it is null.
            if (!entityPlayer.HasMMBuff())
            {
                SdtdConsole.Instance.Output("MMError: {0} 1001 Invalid parameters", sessionId);
                return;
            }

            // Example: "itemA:2:4,item+b" gives two itemA at quality 4 and one "item b" at the
            // default quality of 6.
            string[] itemDefinitions = definition.Split(',');
            StringBuilder failedItems = new StringBuilder();

            foreach (string itemDef in itemDefinitions)
            {
                string[] itemParts = itemDef.Split(':');
                string itemCode = itemParts[0].Replace("+", " ");
                // Math.Max raises counts and qualities below 1 to 1, so "itemA:0:0" gives one item
                // at quality 1.
                int count = (itemParts.Length > 1) ? Math.Max(1, MMUtils.ParseInt(itemParts[1], 1)) : 1;
                int quality = (itemParts.Length > 2) ? Math.Max(1, MMUtils.ParseInt(itemParts[2], 6)) : 6;

                // A code that GetItem does not recognise comes back with the None type; it is
                // recorded in failedItems and the remaining entries still run.
                ItemValue itemValue = ItemClass.GetItem(itemCode, true);
                if (itemValue.type == ItemValue.None.type)
                {
                    if (failedItems.Length > 0)
                    {
                        failedItems.Append(",");
                    }
                    failedItems.Append(itemCode);
                }
                else
                {
                    itemValue = new ItemValue(itemValue.type, true);
                    // For items with sub-items, each Modifications entry is read, given the
                    // quality and stored back into the array; otherwise the item itself gets the
                    // quality only when its class has quality.
                    if (ItemClass.list[itemValue.type].HasSubItems)
                    {
                        for (int i = 0; i < itemValue.Modifications.Length; i++)
                        {
                            ItemValue modItem = itemValue.Modifications[i];
                            modItem.Quality = quality;
                            itemValue.Modifications[i] = modItem;
                        }
                    }
                    else if (ItemClass.list[itemValue.type].HasQuality)
                    {
                        itemValue.Quality = quality;
                    }

                    // The item entity is tied to the receiving player, placed at their position,
                    // and given a lifetime of 60.
                    EntityItem entityItem = (EntityItem)EntityFactory.CreateEntity(new EntityCreationData
                    {
                        entityClass = EntityClass.FromString("item"),
                        id = EntityFactory.nextEntityID++,
                        itemStack = new ItemStack(itemValue, count),
                        pos = entityPlayer.position,
                        lifetime = 60f,
                        belongsPlayerId = clientInfo.entityId
                    });
                    GameManager.Instance.World.SpawnEntityInWorld(entityItem);
                    // The entity is spawned first so the collect package can name its id, and it
                    // is removed with the Despawned reason only after the package is sent.
                    NetPackageEntityCollect netPackageEntityCollect = new NetPackageEntityCollect();
                    netPackageEntityCollect.Setup(entityItem.entityId, clientInfo.entityId);
                    clientInfo.SendPackage(netPackageEntityCollect);
                    GameManager.Instance.World.RemoveEntity(entityItem.entityId, EnumRemoveEntityReason.Despawned);
                }
            }

            // With no session id, failures print an MMLog line and success prints nothing; with
            // one, the reply is MMError 1003 with the unknown codes, or MMGive.
            if (failedItems.Length > 0)
            {
                if (sessionId == null)
                {
                    SdtdConsole.Instance.Output("MMLog: Give item failed. Item ({0}) not found.", failedItems.ToString());
                }
                else
                {
                    SdtdConsole.Instance.Output("MMError: {0} 1003 {1}", sessionId, failedItems.ToString());
                }
            }
            else if (sessionId != null)
            {
                SdtdConsole.Instance.Output("MMGive: {0}", sessionId);
            }
        }
    }
}
