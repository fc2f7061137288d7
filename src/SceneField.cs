/*
 * Serializable holder for a scene name that is hidden in the inspector. GetSceneName returns it,
 * and both serialization callbacks do nothing.
 */
using System;
using UnityEngine;

[Serializable]
public class SceneField : ISerializationCallbackReceiver
{
    [SerializeField, HideInInspector]
    private string sceneName = string.Empty;

    public string GetSceneName()
    {
        return sceneName;
    }

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
    }
}
