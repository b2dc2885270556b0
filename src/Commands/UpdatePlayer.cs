/*
 * Console command mm-up that sets each listed player's full status from one definition string,
 * removing every status buff the codes do not mention. Codes are first parsed into local flags and
 * counts. Spawn multiplier codes and the none code are applied to the buffs at once. After
 * parsing, each flag and count is turned into an add or remove through UpdateBuff. As a result,
 * one call replaces a player's earlier status instead of adding to it.
 */
using MischiefMaker.Common;
using System.Collections.Generic;

namespace MischiefMaker.Commands
{
    public class UpdatePlayer : ConsoleCmdAbstract
    {
        protected override string getDescription()
        {
            return "Update players with various status buffs.";
        }

        public override string GetHelp()
        {
            return "Update players with various status buffs.\n" +
                "Usage:\n" +
                "  mm-up <BuffDefinitions>";
        }

        protected override string[] getCommands()
        {
            return new string[] { "mm-up", "" };
        }

        public override void Execute(List<string> _params, CommandSenderInfo _senderInfo)
        {
            if (_params.Count < 1)
            {
                SdtdConsole.Instance.Output("MMLog: Player buff update failed. Invalid number of arguments.");
                return;
            }

            // The format is "entityId:def,def;entityId:def,...". An entry without a colon has no
            // defs. Unknown entity ids are skipped without a message.
            string[] playerBuffList = _params[0].Split(';');
            foreach (string playerBuff in playerBuffList)
            {
                string[] playerBuffParts = playerBuff.Split(':');
                // A token without a colon still names a player. Its empty definition still runs
                // the update below, which removes every flag buff and sets the player to disabled.
                string playerId = playerBuffParts[0];
                string playerBuffDef = playerBuffParts.Length > 1 ? playerBuffParts[1] : "";
                int entityId = MMUtils.ParseInt(playerId, 0);
                if (GameManager.Instance.World.Players.dict.ContainsKey(entityId))
                {
                    EntityPlayer entityPlayer = GameManager.Instance.World.Players.dict[entityId];
                    // Example: "171:me,sz,b=5" gives enabled, safezone and a bounty of 5. Every
                    // other flag buff is removed, and the counts that have no code are reset to 0.
                    string[] buffDefList = playerBuffDef.Split(',');
                    // All flags start false and every count starts at -1, which means not given.
                    bool enabled = false;
                    bool whitelist = false;
                    bool paused = false;
                    bool safezone = false;
                    bool teleportDisabled = false;
                    bool questMode = false;
                    bool afkMode = false;
                    bool throttleSpawning = false;
                    bool rad = false;
                    bool deleteInventory = false;
                    bool safezoneTransit = false;
                    int delayedSpawnCount = -1;
                    int shamanSpawnCount = -1;
                    int hungerGamesPoints = -1;
                    int bounty = -1;
                    EntityBuffs eb = entityPlayer.Buffs;
                    foreach (string buffDef in buffDefList)
                    {
                        // Prefix codes match only in lowercase, while the keywords below are
                        // lowercased first. So "B=5" is ignored, but "ME" works.
                        if (buffDef.StartsWith("b="))
                        {
                            // The parsed value replaces the default, and a later code with the
                            // same prefix overwrites an earlier one.
                            bounty = MMUtils.ParseInt(buffDef.Substring(2), -1);
                        }
                        else if (buffDef.StartsWith("d="))
                        {
                            delayedSpawnCount = MMUtils.ParseInt(buffDef.Substring(2), -1);
                        }
                        else if (buffDef.StartsWith("s="))
                        {
                            shamanSpawnCount = MMUtils.ParseInt(buffDef.Substring(2), -1);
                        }
                        else if (buffDef.StartsWith("h="))
                        {
                            hungerGamesPoints = MMUtils.ParseInt(buffDef.Substring(2), -1);
                        }
                        else
                        {
                            // Codes that are not listed here are ignored.
                            switch (buffDef.ToLower())
                            {
                                case "me":
                                    enabled = true;
                                    break;
                                case "we":
                                    whitelist = true;
                                    break;
                                case "mp":
                                    paused = true;
                                    break;
                                case "sz":
                                    safezone = true;
                                    break;
                                case "szx":
                                    safezoneTransit = true;
                                    break;
                                case "tp":
                                    teleportDisabled = true;
                                    break;
                                case "qm":
                                    questMode = true;
                                    break;
                                case "afk":
                                    afkMode = true;
                                    break;
                                case "ts":
                                    throttleSpawning = true;
                                    break;
                                case "rz":
                                    rad = true;
                                    break;
                                case "di":
                                    deleteInventory = true;
                                    break;
                                // Spawn multiplier codes change the buffs at once and leave only
                                // the chosen multiplier, or none for sm1. When no multiplier code
                                // is given, the multiplier buffs are left as they were.
                                case "sm1":
                                    eb.RemoveBuff("buffMMSpawnMultiplier2x", true);
                                    eb.RemoveBuff("buffMMSpawnMultiplier3x", true);
                                    eb.RemoveBuff("buffMMSpawnMultiplier4x", true);
                                    eb.RemoveBuff("buffMMSpawnMultiplier5x", true);
                                    break;
                                case "sm2":
                                    eb.AddBuff("buffMMSpawnMultiplier2x");
                                    eb.RemoveBuff("buffMMSpawnMultiplier3x", true);
                                    eb.RemoveBuff("buffMMSpawnMultiplier4x", true);
                                    eb.RemoveBuff("buffMMSpawnMultiplier5x", true);
                                    break;
                                case "sm3":
                                    eb.RemoveBuff("buffMMSpawnMultiplier2x", true);
                                    eb.AddBuff("buffMMSpawnMultiplier3x");
                                    eb.RemoveBuff("buffMMSpawnMultiplier4x", true);
                                    eb.RemoveBuff("buffMMSpawnMultiplier5x", true);
                                    break;
                                case "sm4":
                                    eb.RemoveBuff("buffMMSpawnMultiplier2x", true);
                                    eb.RemoveBuff("buffMMSpawnMultiplier3x", true);
                                    eb.AddBuff("buffMMSpawnMultiplier4x");
                                    eb.RemoveBuff("buffMMSpawnMultiplier5x", true);
                                    break;
                                case "sm5":
                                    eb.RemoveBuff("buffMMSpawnMultiplier2x", true);
                                    eb.RemoveBuff("buffMMSpawnMultiplier3x", true);
                                    eb.RemoveBuff("buffMMSpawnMultiplier4x", true);
                                    eb.AddBuff("buffMMSpawnMultiplier5x");
                                    break;
                                // The none code removes the listed buffs immediately. The steps
                                // after the loop still run, however, so the player ends with
                                // buffMMDisabled added again unless me or we was also given.
                                case "none":
                                    eb.RemoveBuff("buffMMSpawnMultiplier2x", true);
                                    eb.RemoveBuff("buffMMSpawnMultiplier3x", true);
                                    eb.RemoveBuff("buffMMSpawnMultiplier4x", true);
                                    eb.RemoveBuff("buffMMSpawnMultiplier5x", true);
                                    eb.RemoveBuff("buffMMEnabled", true);
                                    eb.RemoveBuff("buffMMPaused", true);
                                    eb.RemoveBuff("buffMMDisabled", true);
                                    eb.RemoveBuff("buffMMWhitelistEnabled", true);
                                    eb.RemoveBuff("buffMMWhitelistPaused", true);
                                    eb.RemoveBuff("buffMMTeleportDisabled", true);
                                    eb.RemoveBuff("buffMMSafezoneRestricted", true);
                                    eb.RemoveBuff("buffMMSafezoneEnabled", true);
                                    eb.RemoveBuff("buffMMRadiation", true);
                                    eb.RemoveBuff("buffMMDeleteInventory", true);
                                    eb.RemoveBuff("buffMMAFKEnabled", true);
                                    eb.RemoveBuff("buffMMBounty", true);
                                    eb.RemoveBuff("buffMMThrottled", true);
                                    eb.RemoveBuff("buffMMDelayedSpawn", true);
                                    break;
                            }
                        }
                    }

                    // Exactly one of the three mode buffs is added, and me wins over we. With
                    // neither code the player is disabled. The other two mode buffs, plus
                    // buffMMWhitelistPaused, are removed.
                    if (enabled)
                    {
                        eb.AddBuff("buffMMEnabled");
                        UpdateBuff(eb, false, "buffMMDisabled", "buffMMWhitelistEnabled", "buffMMWhitelistPaused");
                    }
                    else if (whitelist)
                    {
                        eb.AddBuff("buffMMWhitelistEnabled");
                        UpdateBuff(eb, false, "buffMMEnabled", "buffMMDisabled", "buffMMWhitelistPaused");
                    }
                    else
                    {
                        eb.AddBuff("buffMMDisabled");
                        UpdateBuff(eb, false, "buffMMEnabled", "buffMMWhitelistEnabled", "buffMMWhitelistPaused");
                    }

                    // Each count follows the same rule. A negative value, including the -1
                    // default, removes the buff and sets its custom variable to 0. Zero or more
                    // adds the buff and stores the count, so b=0 keeps buffMMBounty with
                    // bountyCredit 0.
                    if (bounty < 0)
                    {
                        UpdateBuff(eb, false, "buffMMBounty");
                        eb.SetCustomVar("bountyCredit", 0);
                    }
                    else
                    {
                        UpdateBuff(eb, true, "buffMMBounty");
                        eb.SetCustomVar("bountyCredit", bounty);
                    }

                    if (delayedSpawnCount < 0)
                    {
                        UpdateBuff(eb, false, "buffMMDelayedSpawn");
                        eb.SetCustomVar("spawnCount", 0);
                    }
                    else
                    {
                        UpdateBuff(eb, true, "buffMMDelayedSpawn");
                        eb.SetCustomVar("spawnCount", delayedSpawnCount);
                    }

                    if (shamanSpawnCount < 0)
                    {
                        UpdateBuff(eb, false, "buffMMShaman");
                        eb.SetCustomVar("shamanCount", 0);
                    }
                    else
                    {
                        UpdateBuff(eb, true, "buffMMShaman");
                        eb.SetCustomVar("shamanCount", shamanSpawnCount);
                    }

                    if (hungerGamesPoints < 0)
                    {
                        UpdateBuff(eb, false, "buffMMHungerGames");
                        eb.SetCustomVar("hungerGamesPoints", 0);
                    }
                    else
                    {
                        UpdateBuff(eb, true, "buffMMHungerGames");
                        eb.SetCustomVar("hungerGamesPoints", hungerGamesPoints);
                    }

                    // Plain flags map one to one to buffs, so a flag missing from this call
                    // removes its buff. The szx code controls buffMMSafezoneRestricted, and mp
                    // controls buffMMPaused.
                    UpdateBuff(eb, safezoneTransit, "buffMMSafezoneRestricted");
                    UpdateBuff(eb, safezone, "buffMMSafezoneEnabled");
                    UpdateBuff(eb, teleportDisabled, "buffMMTeleportDisabled");
                    UpdateBuff(eb, questMode, "buffMMQuestMode");
                    UpdateBuff(eb, rad, "buffMMRadiation");
                    UpdateBuff(eb, deleteInventory, "buffMMDeleteInventory");
                    UpdateBuff(eb, afkMode, "buffMMAFKEnabled");
                    UpdateBuff(eb, throttleSpawning, "buffMMThrottled");
                    UpdateBuff(eb, paused, "buffMMPaused");
                }
            }
        }

        /// <summary>
        /// Adds every named buff when addBuff is true and removes every one otherwise. Execute
        /// calls it after parsing, so each status buff is settled in one place.
        /// </summary>
        public void UpdateBuff(EntityBuffs entityBuffs, bool addBuff, params string[] buffNames)
        {
            foreach (string buffName in buffNames)
            {
                if (addBuff)
                {
                    entityBuffs.AddBuff(buffName);
                }
                else
                {
                    entityBuffs.RemoveBuff(buffName, true);
                }
            }
        }
    }
}
