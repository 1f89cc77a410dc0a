using System;
using System.Collections.Generic;
using ActionsNamespace;
using UnityEngine;

public static class AIProfiler
{
    private static readonly object profilerLock = new object();
    private static readonly Dictionary<ActionIds, int> executions = new Dictionary<ActionIds, int>();
    private static readonly Dictionary<ActionIds, double> milliseconds = new Dictionary<ActionIds, double>();

    public static void LogExecution(ActionIds id, DateTime startTime)
    {
        double elapsed = (DateTime.Now - startTime).TotalMilliseconds;
        lock (profilerLock)
        {
            int count;
            double total;
            executions.TryGetValue(id, out count);
            milliseconds.TryGetValue(id, out total);
            executions[id] = count + 1;
            milliseconds[id] = total + elapsed;
            if (AI.loggingEnabled)
            {
                Debug.Log("AIProfiler " + id + ": " + (count + 1) + " executions, " + (total + elapsed).ToString("0.0") + " ms");
            }
        }
    }
}
