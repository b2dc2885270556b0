/*
 * Two plain data holders. SpawnAction pairs an entity code with a count. Spawn groups an entity's
 * class, position, rotation, investigate target and replacement entity id.
 */
using UnityEngine;

namespace MischiefMaker.Common
{
    class SpawnAction
    {
        public string entityCode;
        public int count;

        public SpawnAction(string entityCode, int spawnCount)
        {
            this.entityCode = entityCode;
            this.count = spawnCount;
        }
    }

    class Spawn
    {
        public string entityCode;
        public int entityClass;
        public Vector3 position;
        public Vector3 rotation;
        public Vector3 investigatePosition;
        public int replacementEntityId;
    }
}
