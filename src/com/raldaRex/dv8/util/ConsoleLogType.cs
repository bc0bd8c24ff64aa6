/*
 * Six log levels numbered 0 (TRACE) through 5 (FATAL) in declared order.
 */
using UnityEngine;

namespace com.raldaRex.dv8.util 
{
    public enum ConsoleLogType
    {
        TRACE,
        INFO,
        LOG,
        WARNING,
        ERROR,
        FATAL
    }

}
