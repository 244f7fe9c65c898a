/*
 * Adds a 28-high strip docked to the bottom of a dialog Window, holding a confirm button and an
 * optional cancel button, both right-aligned. Confirming sets the window's Result to OK and raises
 * OnConfirm with a ConfirmFeedback. Handlers may clear its Close flag to keep the window open.
 * Cancelling sets Cancel and closes the window at once.
 */
using UnityEngine;
using UnityEditor;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Xml.Serialization;

namespace LANNETEC.OGUI {
    public class DialogConfirmPanel : Panel
    {
        /// <summary>
        /// Close starts true, so the window closes unless a handler sets it to false.
        /// </summary>
        public class ConfirmFeedback
        {
             private bool _close = true;
            public bool Close { get { return _close; } set { _close = value; } }

            public ConfirmFeedback()
            {
                this._close = true;
            }

            public ConfirmFeedback(bool close)
            {
                this._close = close;
            }

            
        }

        public delegate void OnConfirmHandler(ConfirmFeedback f);
        public event OnConfirmHandler OnConfirm;


        private Window window = null;

        public DialogConfirmPanel(Window window, Rect position)
        {
            this.Init(window, position, "OK", "Cancel");

        }

        /// <summary>
        /// Passes no cancel text, so only the confirm button is built.
        /// </summary>
        public DialogConfirmPanel(Window window, Rect position, string ok)
        {
            this.Init(window, position, ok, null);
        }

        public DialogConfirmPanel(Window window, Rect position, string ok, string cancel)
        {
            this.Init(window, position, ok, cancel);
        }

        private void Prepare(Rect position, string ok, string storno) {
            this.Dock = DockStyle.Bottom;
            this.Size = new Size(position.width, 28);
            this.BackgroundColor = ColorSchemes.BackgroundColorLighter;
            this.BorderColor = ColorSchemes.BorderColor;

            float b2Width = 0;

            // The cancel button goes first, 5 in from the right edge, and its width plus a 3 gap
            // then shifts the confirm button left. With width 300 and 60-wide buttons, cancel sits
            // at x 235 and confirm at x 172.
            if (storno != null) {
                Button b2 = new Button(storno);
                b2.Position = new Position(position.width - b2.Size.Width - 5, 5);
                b2.Parent = this;
                b2.Anchor = new Anchor(true, true, true, false);
                b2.OnClick += B2_OnClick;
                b2Width = b2.Size.Width + 3;
            }

            if (ok != null) {
                Button b = new Button(ok);
                b.Position = new Position(position.width - b.Size.Width - 5 - b2Width, 5);
                b.Anchor = new Anchor(true, true, true, false);
                b.Parent = this;
                b.OnClick += B1_OnClick;
            }
        }

       private void B1_OnClick(object sender) {

            this.window.Result = DialogResult.OK;
            ConfirmFeedback f = new ConfirmFeedback(true);
            if (OnConfirm != null)
            {
                this.OnConfirm(f);
            }

            // Handlers share one feedback object, so the Close value left after all of them have
            // run decides.
            if (f.Close)
            {
                this.window.Close();
            }
        }

        private void B2_OnClick(object sender)
        {
            this.window.Result = DialogResult.Cancel;
            this.window.Close();

        }


        private void Init(Window window, Rect position, string ok, string cancel) {
            this.window = window;
            this.Prepare(position, ok, cancel);
        }


    }

}
