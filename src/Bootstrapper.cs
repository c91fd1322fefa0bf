/*
 * Before the first scene loads, instantiates the systems prefab from ResourcesUtils and marks it
 * DontDestroyOnLoad so it survives scene changes.
 */
using Assets.Scripts.Utils;
using UnityEngine;

public class Bootstrapper
{
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static void Execute()
    {
        GameObject.DontDestroyOnLoad(GameObject.Instantiate(ResourcesUtils.GetSystemsObject()));
    }
}
