using UnityEngine.EventSystems;

/// <summary>
/// A UI control that takes every pointer event.
/// </summary>
public interface IControl : IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
}
