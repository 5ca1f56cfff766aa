/*
 * Callback given a database object together with its runtime Type.
 */
using System;

namespace SQLite
{
    public delegate void DatabaseAction(object obj, Type type);
}
