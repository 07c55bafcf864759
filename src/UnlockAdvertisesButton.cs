/*
 * A 3D button that passes mouse press and release to UI.Button3D only while clickable is set.
 */
using UnityEngine;

public class UnlockAdvertisesButton : UI.Button3D {

    void Awake() {
        base.Awake();
    }


    public void OnMouseDown() {
        if (clickable) {
            base.OnMouseDown();
        }
    }

    public void OnMouseUp() {
        if (clickable) {
            base.OnMouseUp();
        }
    }

    public void OnMouseUpAsButton() {
        if (clickable) {
            
        }
    }    

}
