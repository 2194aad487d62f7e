/*
 * A UI button whose visual state lives entirely in the required Animator's bools. Pointer events
 * set IsPressed and IsHovered. Every Update pushes the inspector fields Visible and Disabled into
 * the animator and into raycastTarget. Sound hooks fire from the IsPressed setter only when its
 * value actually changes. The audio service subscribes to them through RegisterButton in Awake and
 * drops them in OnDestroy. The component draws no geometry of its own, yet it still receives
 * raycasts while Visible.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Trigger.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(Animator))]
    public class TriggerButton : Graphic,
        IPointerDownHandler,
        IPointerUpHandler,
        IPointerExitHandler,
        IPointerEnterHandler
    {
        public bool Visible;
        public bool Disabled;

        public SFXType SFX_Down;
        public SFXType SFX_Up;
        
        [Serializable]
        public class ButtonClickedEvent : UnityEvent {}
        
        [SerializeField]
        public ButtonClickedEvent OnUp = new ButtonClickedEvent();
        
        [SerializeField]
        public ButtonClickedEvent OnDown = new ButtonClickedEvent();

        /// <summary>
        /// Starts as an empty lambda so the setter can invoke _DOWN without a null check. Handlers
        /// are added and removed under a lock on this instance.
        /// </summary>
        private System.Action<SFXType> _DOWN = a => { };
        public event System.Action<SFXType> OnDownSFX
        {
            add { lock (this) { _DOWN += value; } }
            remove { lock(this) { _DOWN -= value; } }
        }
        
        private System.Action<SFXType> _UP = a => { };
        public event System.Action<SFXType> OnUpSFX
        {
            add { lock (this) { _UP += value; } }
            remove { lock(this) { _UP -= value; } }
        }

        protected Animator Animator;
        
        public bool IsPressed
        {
            get { return Animator != null && Animator.isInitialized && Animator.GetBool("IsPressed"); }
            // Does nothing until the Animator exists and is initialized. Each sound fires only on
            // a change of the animator bool. For example, false to true invokes _DOWN once, and a
            // second true invokes nothing.
            protected set
            {
                if (Animator == null || !Animator.isInitialized)
                    return;
                if (!IsPressed && value) _DOWN(SFX_Down);
                if (IsPressed && !value) _UP(SFX_Up);
                Animator.SetBool("IsPressed", value);
            }
        }
        
        public bool IsVisible
        {
            get { return Animator != null && Animator.isInitialized && Animator.GetBool("IsVisible"); }
            protected set
            {
                if (Animator == null || !Animator.isInitialized)
                    return;
                Animator.SetBool("IsVisible", value);
            }
        }
        
        public bool IsHovered
        {
            get { return Animator != null && Animator.isInitialized && Animator.GetBool("IsHovered"); }
            protected set
            {
                if (Animator == null || !Animator.isInitialized)
                    return;
                Animator.SetBool("IsHovered", value);
            }
        }
        
        public bool IsDisabled
        {
            get { return Animator != null && Animator.isInitialized && Animator.GetBool("IsDisabled"); }
            protected set
            {
                if (Animator == null || !Animator.isInitialized)
                    return;
                Animator.SetBool("IsDisabled", value);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            Animator = GetComponent<Animator>();
            // Requires the audio service instance to exist when Awake runs.
            Service<Dalradex.DalradexAudioService>.I.RegisterButton(this);
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Service<Dalradex.DalradexAudioService>.I.UnregisterButton(this);
        }
         
        protected virtual void Update()
        {
            IsVisible = Visible;
            IsDisabled = Disabled;
            // When Visible is false, the graphic stops being a raycast target, so hidden buttons
            // receive no pointer events.
            raycastTarget = Visible;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsDisabled)
                return;

            OnDown.Invoke();
            IsPressed = true;
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            // OnUp fires only for a press that started on this button and has not been cancelled
            // by the pointer leaving.
            if (IsDisabled || !IsPressed)
                return;
            
            OnUp.Invoke();
            IsPressed = false;
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            if (IsDisabled)
                return;

            IsHovered = true;
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            if (IsDisabled)
                return;

            IsHovered = false;
            // Leaving clears the press through the setter, so the up sound plays but OnUp does
            // not, which cancels the click.
            IsPressed = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            StartCoroutine(Co_ShowImages());
        }

        /// <summary>
        /// Disables every active child MaskableGraphic for one frame and then enables them all. Any
        /// of them that was disabled beforehand ends up enabled too.
        /// </summary>
        protected IEnumerator Co_ShowImages()
        {
            var imagesAndTexts = GetComponentsInChildren<MaskableGraphic>();
            foreach (var g in imagesAndTexts) g.enabled = false;
            yield return null;
            foreach (var g in imagesAndTexts) g.enabled = true;
        }

        /// <summary>
        /// Left empty so the button never queues material or vertex rebuilds.
        /// </summary>
        public override void SetMaterialDirty()
        {

        }

        public override void SetVerticesDirty()
        {

        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Clearing the mesh makes the button draw nothing while staying a raycast target.
            vh.Clear();
        }
    }
}
