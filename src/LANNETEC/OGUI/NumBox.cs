/*
 * Editor integer field kept within MinValue..MaxValue, which default to 0..100000. It raises
 * OnChange when the value changes through Value or by typing, and every assignment is clamped to
 * the range.
 */
using UnityEngine;
using System;
using UnityEditor;

namespace LANNETEC.OGUI { 
public class NumBox : Inline {
    public delegate void OnChangeHandler(object sender);

    public event OnChangeHandler OnChange;

    private int _value = 0;
    public int Value { get { return _value;  } set { ChangeValue(value); }  }

    private int _minValue = 0;
    private int _maxValue = 100000;

    public int MinValue { get { return _minValue;  } set { SetMin(value); }  }
    public int MaxValue { get { return _maxValue;  } set { SetMax(value); }  }

    /// <summary>
    /// A minimum above the maximum pulls the maximum up with it, and the value is then re-clamped
    /// without raising OnChange. With min 0, max 100 and value 50, setting MinValue to 200 gives
    /// max 200 and value 200.
    /// </summary>
    private void SetMin(int min) {
       this._minValue = min;

        if (this._maxValue < this._minValue) {
            this._maxValue = this._minValue;
        }
        this._value = ValidVal(this._value);
    }

    private void SetMax(int max) {
        this._maxValue = max;
        if (this._maxValue < this._minValue) {
            this._minValue = this._maxValue;
        }
        this._value = ValidVal(this._value);
    }

    /// <summary>
    /// Clamps into the range: with 0..100, 150 becomes 100 and -5 becomes 0.
    /// </summary>
    private int ValidVal(int val) {
        return Math.Max(Math.Min(val, this._maxValue), this._minValue);
    }

    public NumBox() {
        Init();
    }

    public NumBox(int value) {
        Init(value);
    }

    public NumBox(int value,int min,int max) {
        Init(value, min, max);
    }

    private void ChangeValue(int newVal) {
        if (newVal != this._value) {
            this._value = ValidVal(newVal);
            if (this.AutoSize) {
                this.SetSizeFromContent();
            }
            if (OnChange != null) {
                OnChange(this);
            }
        }
    }

    private void Init(int value = 0,int min = 0,int max = 100000) {
        this._minValue = min;
        this._maxValue = max;
        this._value = ValidVal(value);
        this.InheritedContent = DrawInherited;
        this.SetSizeFromContent();
        // Sizes from content once, then AutoSize goes off so the fixed size below applies. That
        // size is 150 wide and as tall as one empty line of the style plus its top and bottom
        // padding.
        this.AutoSize = false;
        this.Size = new Size(150, this.GetCurrentStyle().CalcHeight(new GUIContent(), 150) + this.GetCurrentStyle().padding.top + this.GetCurrentStyle().padding.bottom);
    }

    private void DrawInherited() {
        if (this.AutoSize) {
            int newVal = EditorGUILayout.IntField(this._value,GetCurrentStyle());
            // Typed values go through the Value setter, so they are clamped and raise OnChange.
            if (newVal != this._value) {
                this.Value = ValidVal(newVal);
            }
        }
        else {
            int newVal = EditorGUILayout.IntField(this._value, GetCurrentStyle(), GUILayout.Width(this.Size.Width - this.GetCurrentStyle().padding.left - this.GetCurrentStyle().padding.right), GUILayout.Height(this.Size.Height - this.GetCurrentStyle().padding.top - this.GetCurrentStyle().padding.bottom));
            if (newVal != this._value) {
                this.Value = ValidVal(newVal);
            }

        }
    }

    public override GUIContent GetContent() {
        return new GUIContent(_value.ToString());
    }

    public override GUIStyle DefaultStyle() {
        return new GUIStyle(new GUIStyle(EditorStyles.numberField) { margin = new RectOffset(4, 0, 1, 0), padding = new RectOffset(5, 5, 1, 1) });
    }
}
}
