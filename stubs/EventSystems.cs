// Stand-in for the Unity engine's UI event system (UnityEngine.EventSystems: pointer handlers, event data, raycasts): a plain C# replacement so the game's scripts run outside the engine.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>
        /// Every raycast-target Graphic on an active scene object, not under a CanvasGroup that blocks no raycasts,
        /// whose rect (world position ± sizeDelta / 2) strictly contains the point; topmost first.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GameObject root in Scene.roots) Collect(root, eventData.position, raycastResults);
            raycastResults.Reverse();
        }

        static void Collect(GameObject go, Vector2 point, List<RaycastResult> results)
        {
            if (!go.live) return;
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null && !group.blocksRaycasts) return;
            Graphic graphic = go.GetComponent<Graphic>();
            if (graphic != null && graphic.enabled && graphic.raycastTarget)
            {
                Vector3 center = go.rect.position;
                Vector2 half = go.rect.sizeDelta / 2;
                if (Math.Abs(point.x - center.x) < half.x && Math.Abs(point.y - center.y) < half.y)
                    results.Add(new RaycastResult { gameObject = go });
            }
            foreach (Transform child in go.rect.children) Collect(child.go, point, results);
        }
    }

    /// <summary>Sends pointer events to handler components, as the engine does: only to enabled ones on active objects.</summary>
    internal static class Dispatch
    {
        static bool Receives<T>(Component c) where T : class
        {
            return c is T && !c.destroyed && c.go.live && c.EnabledFlag;
        }

        /// <summary>Sends the event to every receiving handler on go; true if there was one.</summary>
        internal static bool Execute<T>(GameObject go, Action<T, PointerEventData> send, PointerEventData data) where T : class
        {
            bool any = false;
            foreach (Component c in go.components.ToArray())
            {
                if (!Receives<T>(c)) continue;
                any = true;
                try { send(c as T, data); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return any;
        }

        /// <summary>The first object up the parent chain (from go itself) with a receiving handler; null if none.</summary>
        internal static GameObject GetEventHandler<T>(GameObject go) where T : class
        {
            for (; go != null; go = go.rect.parentTransform?.go)
                foreach (Component c in go.components)
                    if (Receives<T>(c)) return go;
            return null;
        }

        /// <summary>Sends the event to the first object up the chain that handles it; returns that object.</summary>
        internal static GameObject ExecuteHierarchy<T>(GameObject go, Action<T, PointerEventData> send, PointerEventData data) where T : class
        {
            GameObject handler = GetEventHandler<T>(go);
            if (handler != null) Execute(handler, send, data);
            return handler;
        }
    }
}
