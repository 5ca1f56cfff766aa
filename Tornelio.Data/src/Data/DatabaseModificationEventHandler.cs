/*
 * Callback receiving a list of typed database modifications, plus the insert, update and delete
 * kinds.
 */
using System.Collections.Generic;

namespace Tornelio.Data
{
    public delegate void DatabaseModificationEventHandler<T>(List<DatabaseModification<T>> modifications);
    public enum DatabaseModificationType
    {
        Insert,
        Update,
        Delete
    }
}
