/*
 * Console command mm-query that prints one MMQuery line listing every item, every non-hidden buff,
 * or every enemy entity class as comma-separated name:localizedName pairs. Each of the three
 * printers walks its registry, escapes both names in the same way, and joins the pairs. The
 * escaping leaves ':' and ',' only as separators, so a reader can split on ',' and then on ':'
 * before undoing the escapes.
 */
using System.Collections.Generic;
using System.Text;

namespace MischiefMaker.Commands
{
    public class QueryConfig : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Return a list of name:code based on type.";
        }

        public override string GetHelp()
        {
            return "Return a list of name:code based on type.\n" +
                "Usage:\n" +
                "   mm-query <Type>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-query", "" };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count < 1)
            {
                SdtdConsole.Instance.Output("MMLog: Query config failed. Invalid number of arguments.");
                return;
            }

            string type = _params[0];
            // Singular and plural spellings map to the same printer; any other value only logs the
            // unknown option.
            switch (type)
            {
                case "item":
                case "items":
                    PrintItems();
                    break;
                case "buff":
                case "buffs":
                    PrintBuffs();
                    break;
                case "entity":
                case "entities":
                    PrintEntities();
                    break;
                default:
                    SdtdConsole.Instance.Output(string.Format("MMLog: Query config failed. Unknown option: {0}", type));
                    break;
            }
        }

        private void PrintItems()
        {
            StringBuilder items = new StringBuilder();
            foreach (string name in ItemClass.ItemNames)
            {
                ItemClass itemClass = ItemClass.GetItemClass(name, false);
                // Escape order matters here. '+' becomes %1 first, so the '+' that later stands
                // for a space stays distinct, then ':' becomes %2 and ',' becomes %3. Example:
                // "Pipe, Short" becomes "Pipe%3+Short".
                string encodedName = name.Replace("+", "%1")
                    .Replace(":", "%2")
                    .Replace(",", "%3")
                    .Replace(" ", "+");
                // The localized display name is escaped the same way as the internal name, so both
                // halves of a pair can be decoded alike.
                string encodedLocalizedName = itemClass.GetLocalizedItemName()
                    .Replace("+", "%1")
                    .Replace(":", "%2")
                    .Replace(",", "%3")
                    .Replace(" ", "+");
                if (items.Length > 0)
                {
                    items.Append(",");
                }
                items.Append(encodedName);
                items.Append(":");
                items.Append(encodedLocalizedName);
            }

            SdtdConsole.Instance.Output("MMQuery: item " + items.ToString());
        }

        private void PrintBuffs()
        {
            StringBuilder buffs = new StringBuilder();
            foreach (KeyValuePair<string, BuffClass> entry in BuffManager.Buffs)
            {
                BuffClass buff = entry.Value;
                // Hidden buffs are left out of the list.
                if (!buff.Hidden)
                {
                    string encodedName = buff.Name.Replace("+", "%1")
                        .Replace(":", "%2")
                        .Replace(",", "%3")
                        .Replace(" ", "+");
                    string encodedLocalizedName = buff.LocalizedName.Replace("+", "%1")
                        .Replace(":", "%2")
                        .Replace(",", "%3")
                        .Replace(" ", "+");
                    if (buffs.Length > 0)
                    {
                        buffs.Append(",");
                    }
                    buffs.Append(encodedName);
                    buffs.Append(":");
                    buffs.Append(encodedLocalizedName);
                }
            }

            SdtdConsole.Instance.Output("MMQuery: buff " + buffs.ToString());
        }

        private void PrintEntities()
        {
            StringBuilder entities = new StringBuilder();
            foreach (KeyValuePair<int, EntityClass> entry in EntityClass.list.Dict)
            {
                EntityClass entity = entry.Value;
                // Only classes whose type derives from EntityEnemy are listed. A class with no
                // type is skipped before IsSubclassOf is called.
                if (entity.classname != null
                    && entity.classname.IsSubclassOf(typeof(EntityEnemy)))
                {
                    string encodedName = entity.entityClassName
                        .Replace("+", "%1")
                        .Replace(":", "%2")
                        .Replace(",", "%3")
                        .Replace(" ", "+");
                    // The localized name is looked up using the entity class name as the key.
                    string encodedLocalizedName = Localization.Get(entity.entityClassName)
                        .Replace("+", "%1")
                        .Replace(":", "%2")
                        .Replace(",", "%3")
                        .Replace(" ", "+");
                    if (entities.Length > 0)
                    {
                        entities.Append(",");
                    }
                    entities.Append(encodedName);
                    entities.Append(":");
                    entities.Append(encodedLocalizedName);
                }
            }

            // The output has the form "MMQuery: entity name:Localized+Name,...", with nothing
            // after the type when no class matched.
            SdtdConsole.Instance.Output("MMQuery: entity " + entities.ToString());
        }
    }
}
