/*
 * Runs a show or a hide on every AnimatableObject beneath a root; StartShow calls InitBeforeShow
 * on each object just before its Show.
 */
using UnityEngine;
using VoxelBusters.DesignPatterns;

namespace Utilits
{
    /// <summary>
    /// Shows or hides every AnimatableObject under a transform.
    /// </summary>
    public class AnimUtils : SingletonPattern<AnimUtils>
    {
        public void StartShow(Transform root)
        {
            // GetComponentsInChildren also returns the root's own component, but it skips objects
            // that are inactive.
            foreach (var animatable in root.GetComponentsInChildren<AnimatableObject>())
            {
                animatable.InitBeforeShow();
                animatable.Show();
            }
        }

        public void StartHide(Transform root)
        {
            foreach (var animatable in root.GetComponentsInChildren<AnimatableObject>())
            {
                animatable.Hide();
            }
        }
    }
}
