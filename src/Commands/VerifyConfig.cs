/*
 * Console command mm-verify that checks a comma-separated list of item, buff or entity class names
 * against this server's registries and reports the names it does not know. Each checker builds a
 * HashSet from its registry and tests every requested name. It then prints either one MMVerify
 * line with the unknown names joined by commas, or a log line with the number of names checked.
 * Item and entity lookups are exact, while buff lookups ignore case.
 */
using System.Collections.Generic;
using System.Text;

namespace MischiefMaker.Commands
{
    public class VerifyConfig : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Verify that configurations are recognized on this server.";
        }

        public override string GetHelp()
        {
            return "Verify that configurations are recognized on this server.\n" +
                "Usage:\n" +
                "   mm-verify <Type> <List>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-verify", "" };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count < 2)
            {
                SdtdConsole.Instance.Output("MMLog: Verify config failed. Invalid number of arguments.");
                return;
            }

            string type = _params[0];
            // A '+' in the list stands for a space and is turned back before splitting, so
            // "Iron+Pipe,Nail" checks "Iron Pipe" and "Nail". The %1, %2 and %3 escapes that
            // mm-query writes are not turned back here.
            string[] names = _params[1].Replace("+", " ").Split(',');
            switch (type)
            {
                case "item":
                case "items":
                    CheckItems(names);
                    break;
                case "buff":
                case "buffs":
                    CheckBuffs(names);
                    break;
                case "entity":
                case "entities":
                    CheckEntities(names);
                    break;
                default:
                    SdtdConsole.Instance.Output(string.Format("MMLog: Verify config failed. Unknown option: {0}", type));
                    break;
            }
        }

        private void CheckItems(string[] itemNames)
        {
            // The lookup set is rebuilt from ItemNames on every call, so it reflects the items
            // registered at that moment.
            HashSet<string> itemLookup = new HashSet<string>();
            int itemCount = ItemClass.ItemNames.Count;
            for (int i = 0; i < itemCount; i++)
            {
                itemLookup.Add(ItemClass.ItemNames[i]);
            }

            StringBuilder unknownItems = new StringBuilder();
            foreach (string itemName in itemNames)
            {
                // Item matching is exact and case-sensitive.
                if (itemName != null
                    && !itemLookup.Contains(itemName))
                {
                    if (unknownItems.Length > 0)
                    {
                        unknownItems.Append(",");
                    }
                    // Unknown names are re-encoded with '+' for spaces, which is the same form the
                    // caller sent.
                    unknownItems.Append(itemName.Replace(" ", "+"));
                }
            }

            if (unknownItems.Length > 0)
            {
                SdtdConsole.Instance.Output("MMVerify: item " + unknownItems.ToString());
            }
            else
            {
                // The count is the number of names sent, duplicates included, so "a,a" reports 2.
                SdtdConsole.Instance.Output(string.Format("MMLog: All items ({0}) registered.", itemNames.Length));
            }
        }

        private void CheckBuffs(string[] buffNames)
        {
            HashSet<string> buffLookup = new HashSet<string>();
            foreach (KeyValuePair<string, BuffClass> entry in BuffManager.Buffs)
            {
                // Registry keys and requested names are both lowercased, so buff checks ignore
                // case and "BuffX" matches a buff registered as "buffx".
                buffLookup.Add(entry.Key.ToLower());
            }

            StringBuilder unknownBuffs = new StringBuilder();
            foreach (string buffName in buffNames)
            {
                if (buffName != null
                    && !buffLookup.Contains(buffName.ToLower()))
                {
                    if (unknownBuffs.Length > 0)
                    {
                        unknownBuffs.Append(",");
                    }
                    // Unlike items and entities, unknown buff names are echoed with their spaces
                    // kept as spaces.
                    unknownBuffs.Append(buffName);
                }
            }

            if (unknownBuffs.Length > 0)
            {
                SdtdConsole.Instance.Output("MMVerify: buff " + unknownBuffs.ToString());
            }
            else
            {
                SdtdConsole.Instance.Output(string.Format("MMLog: All buffs ({0}) registered.", buffNames.Length));
            }
        }

        private void CheckEntities(string[] entityNames)
        {
            HashSet<string> entityLookup = new HashSet<string>();
            foreach (KeyValuePair<int, EntityClass> entry in EntityClass.list.Dict)
            {
                // Entity classes are collected by entityClassName and compared exactly.
                entityLookup.Add(entry.Value.entityClassName);
            }

            StringBuilder unknownEntities = new StringBuilder();
            foreach (string entityName in entityNames)
            {
                if (!entityLookup.Contains(entityName))
                {
                    if (unknownEntities.Length > 0)
                    {
                        unknownEntities.Append(",");
                    }
                    // Spaces become '+' again so the reply can be split on commas just like the
                    // request.
                    unknownEntities.Append(entityName.Replace(" ", "+"));
                }
            }

            if (unknownEntities.Length > 0)
            {
                SdtdConsole.Instance.Output("MMVerify: entity " + unknownEntities.ToString());
            }
            else
            {
                // As with items, the count is the number of names requested, not the number of
                // distinct names.
                SdtdConsole.Instance.Output(string.Format("MMLog: All entities ({0}) registered.", entityNames.Length));
            }
        }
    }
}
