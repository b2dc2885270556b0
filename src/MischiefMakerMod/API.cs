/*
 * InitMod registers EntityKilled with the game's kill event. Each call logs the victim's debug
 * name and id, plus the killer's when there is one. Any exception while logging is caught and
 * written as error 1004.
 */
using System;
using MischiefMaker.Commands;

namespace MischiefMakerMod
{
    public class API : IModApi
    {
        public void InitMod(Mod _modInstance)
        {
            ModEvents.EntityKilled.RegisterHandler(EntityKilled);
        }

        public void EntityKilled(Entity victim, Entity killer)
        {
            try
            {
                if (killer != null)
                {
                    Log.Out($"Entity {victim.GetDebugName()} {victim.entityId} killed by {killer.GetDebugName()} {killer.entityId}");
                }
                else
                {
                    Log.Out($"Entity {victim.GetDebugName()} {victim.entityId} killed");
                }
            }
            catch (Exception ex)
            {
                Log.Out($"Error: 1004 {ex.Message}");
            }
        }
    }
}
