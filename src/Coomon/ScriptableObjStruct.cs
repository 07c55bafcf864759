using System;
using UnityEngine;

namespace Coomon
{
    /// <summary>
    /// One board cell of a level: grid position, rotation, shape and link type.
    /// </summary>
    [Serializable]
    public struct ScriptableObjStruct
    {
        public Vector3 Position;
        public Vector3 Rotation;
        public ShapeTypeEnum ShapeType;
        public LinkTypeEnum LinkType;
    }
}
