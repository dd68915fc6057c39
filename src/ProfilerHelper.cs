/*
 * Both sampling methods have empty bodies, so calls to them do nothing.
 */
using UnityEngine;

public static class ProfilerHelper
{
    public static void BeginSample(string str)
    {
    }

    public static void EndSample()
    {
    }
}
