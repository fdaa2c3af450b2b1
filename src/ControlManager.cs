/*
 * A reference count of input blocks: each Apply adds one, each Release removes one without
 * dropping below zero, and controlable is true only at zero. Dialog.Show and Hide call these in
 * pairs.
 */
using UnityEngine;

public class ControlManager
{
    static int value = 0;
    public static bool controlable
    {
        get
        {
            return value == 0;
        }
    }

    public static void Apply()
    {
        ControlManager.value++;
    }

    public static void Release()
    {
        // Extra Release calls stop at zero: two Applies followed by three Releases leave the count
        // at 0, not -1.
        if (ControlManager.value > 0)
        {
            ControlManager.value--;
        }
    }

    public static void Clear()
    {
        ControlManager.value = 0;
    }

    public static int GetValue()
    {
        return ControlManager.value;
    }

}
