/*
 * Base class for controls drawn as one GUI element, holding a single GUIStyle and an AutoSize
 * flag. The style comes from the subclass's DefaultStyle during base construction.
 * SetSizeFromContent measures GetContent with that style to set Size, and subclasses pass the same
 * style object to their GUI call.
 */
using UnityEngine;
using UnityEditor;

namespace LANNETEC.OGUI
{
	public abstract class Inline : Panel
	{

        private GUIStyle _style;
        private bool _autoSize = true;


        public Inline()
            : base()
        {
            Init();
        }

        /// <summary>
        /// Runs inside the base constructor, so DefaultStyle and GetContent execute on the subclass
        /// before its constructor body; only its field initializers have run.
        /// </summary>
        private void Init()
        {
            _style = DefaultStyle();
            SetSizeFromContent();
        }

        protected void SetSizeFromContent() 
        {
            Vector2 newSize = _style.CalcSize(new GUIContent(GetContent()));

            // Example: a measured 40x16 with padding 6/6/2/2 and zero margin gives a Size of
            // 52x20.
            this.Size = new Size(newSize.x + _style.padding.left + _style.padding.right + _style.margin.left + _style.margin.right,
                                newSize.y + _style.padding.top + _style.padding.bottom + _style.margin.top + _style.margin.bottom);

            // With a fixed size the text wraps.
            _style.wordWrap = !AutoSize;
        }

        public bool AutoSize 
        {
            get {
                return this._autoSize;
            }
            set {
                this.SetAutosize(value);
            } 
        }

        private void SetAutosize(bool newVal) 
        {
            // Changing the flag measures again even when turning it off, so a fixed size has to be
            // assigned afterwards.
            if (newVal != _autoSize)
            {
                _autoSize = newVal;
                SetSizeFromContent();
            }
        }

        public GUIStyle GetCurrentStyle() 
        {
            return this._style;
        }

		public abstract GUIContent GetContent();

        public abstract GUIStyle DefaultStyle();


    }
}
