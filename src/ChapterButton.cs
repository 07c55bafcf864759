/*
 * Previous or next arrow on the chapter map that steps a ChapterSelector through chapters.
 * UpdateButtonState greys the arrow out and blocks clicks at the first chapter for Prev and at the
 * last chapter for Next. The mouse handlers pass presses to Button3D only while the arrow is
 * clickable, and a completed click calls NextChapter or PrevChapter.
 */
using UnityEngine;
using UI;
using VoxelBusters.DesignPatterns;

public class ChapterButton : Button3D
{
    public enum ChapterButtonType
    {
        Next = 1,
        Prev = -1
    }

    public ChapterSelector chapterSelector;
    public ChapterButtonType buttonType = ChapterButtonType.Next;

    private void Awake()
    {
        base.Awake();
        normalRenderer = GetComponent<SpriteRenderer>();
        // The pressed-look sprite must sit on the first child.
        pressedRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
    }

    public void UpdateButtonState()
    {
        if (buttonType == ChapterButtonType.Prev)
        {
            if (chapterSelector.GetActiveChapter() == 0)
            {
                Disable();
            }
            else
            {
                Enable();
            }
        }
        else if (chapterSelector.GetActiveChapter() == chapterSelector.chaptersScript.totalChapters - 1)
        {
            Disable();
        }
        else
        {
            Enable();
        }
    }

    public void OnMouseDown()
    {
        if (clickable)
        {
            base.OnMouseDown();
        }
    }

    public void OnMouseUp()
    {
        if (clickable)
        {
            base.OnMouseUp();
        }
    }

    public void OnMouseUpAsButton()
    {
        if (clickable)
        {
            switch (buttonType)
            {
                case ChapterButtonType.Next:
                    chapterSelector.NextChapter();
                    break;
                case ChapterButtonType.Prev:
                    chapterSelector.PrevChapter();
                    break;
            }
        }
    }

    /// <summary>
    /// Stops any Button3D animation first, then shows the disabled color and hides the pressed
    /// sprite. Clearing clickable makes every mouse handler here do nothing.
    /// </summary>
    private void Disable()
    {
        TerminateAnimation();
        Color color = Style.Instance.style.button3DDisabled;
        normalRenderer.color = color;
        pressedRenderer.color = Style.Instance.transparent;

        clickable = false;
    }

    private void Enable()
    {
        TerminateAnimation();
        normalRenderer.color = Style.Instance.style.button3DNormal;
        pressedRenderer.color = Style.Instance.transparent;

        clickable = true;
    }
}
