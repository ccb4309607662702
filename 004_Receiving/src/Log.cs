/*
 * SQLite log row recording when an event occurred, what happened and its stack trace, keyed by an
 * auto-incremented Id.
 */
using System;
using SQLite;

namespace Receiving
{
    [Table("Log")]
    public class Log
    {

        [PrimaryKey, Unique, AutoIncrement]
        public int Id { get; set; }
        public DateTime WhenOccurred { get; set; }
        public string WhatHappened { get; set; }
        public string StackTrace { get; set; }
    }
}
