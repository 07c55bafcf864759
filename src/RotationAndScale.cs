/*
 * Serializable record of a number, connector, rotation and scale, with scale defaulting to one.
 */
using System;

[System.Serializable]
public class RotationAndScale
{
    public int number;
    public ModuleConnector connector;
    public UnityEngine.Vector3 rotation;
    public UnityEngine.Vector3 scale = new UnityEngine.Vector3(1, 1, 1);
}
