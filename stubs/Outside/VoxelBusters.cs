// Stand-in for VoxelBusters' SingletonPattern<T>, part of an asset-store plug-in that no registry
// serves: a MonoBehaviour whose static Instance is the live instance of T.
using UnityEngine;

namespace VoxelBusters.DesignPatterns
{
    public class SingletonPattern<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if ((Object)instance == null)
                    instance = FindObjectOfType<T>();
                return instance;
            }
        }
    }
}
