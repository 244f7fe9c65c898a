/*
 * A drop-down list of key and caption pairs drawn with EditorGUILayout.Popup. It can have an
 * optional first entry keyed "__NONE__" that shows emptyLabel and stands for no selection.
 * _selectedIndex counts only the real items, while captions holds the empty entry at position 0
 * when emptyLabel is set. Every lookup therefore adds or subtracts one to move between the two.
 * Selection can change by index, key or caption text, and each route ends in ChangeIndex, which
 * raises OnChange.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEditor;

namespace LANNETEC.OGUI
{
    public class ComboBox : Inline
    {

        public delegate void OnChangeHandler(object sender);

        /// <summary>
        /// Entries in display order. Init, Clear and changeCaption keep the "__NONE__" entry at
        /// position 0 whenever emptyLabel is non-empty.
        /// </summary>
        private List<KeyValuePair<string, string>> captions = new List<KeyValuePair<string,string>>();

        /// <summary>
        /// Index among the real items only; -1 means nothing is selected.
        /// </summary>
        private int _selectedIndex = -1;
        private string emptyLabel = "";

        public event OnChangeHandler OnChange;

        public ComboBox() 
        {
            Init(new List<KeyValuePair<string, string>>(), "", "");
        }

        public ComboBox(List<KeyValuePair<string, string>> data) 
        {
            Init(data, "", "");
        }

        public ComboBox(string[] dataTexts) 
        {
            Init(dictFromArr(dataTexts), "", "");
        }

        public ComboBox(string emptyCaption, string[] dataTexts) 
        {
            Init(dictFromArr(dataTexts), "", emptyCaption);
        }

        public ComboBox(string emptyCaption, List<KeyValuePair<string, string>> data) 
        {
            Init(data, "", emptyCaption);
        }

        public ComboBox(string emptyCaption)
        {
            Init(new List<KeyValuePair<string, string>>(), "", emptyCaption);
        }

        public ComboBox(List<KeyValuePair<string, string>> data, string selectedKey) 
        {
            Init(data, selectedKey, "");
        }

        public ComboBox(string[] dataTexts, string selectedKey) 
        {
            Init(dictFromArr(dataTexts), selectedKey, "");
        }

        public ComboBox(string emptyCaption, string[] dataTexts, string selectedKey) 
        {
            Init(dictFromArr(dataTexts), selectedKey, emptyCaption);
        }

        public ComboBox(string emptyCaption, List<KeyValuePair<string, string>> data, string selectedKey) 
        {
            Init(data, selectedKey, emptyCaption);
        }

        public string EmptyLabel
        {
            get 
            {
                return emptyLabel;
            }
            set 
            {
                changeCaption(value);
            }
        }

        public int SelectedIndex
        {
            get 
            {
                return _selectedIndex;
            }
            set 
            {
                ChangeIndex(value);
            }
        }

        public string SelectedText
        {
            get 
            {
                if (_selectedIndex > -1)
                {
                    if (emptyLabel == "")
                    {
                        KeyValuePair<string, string> sel = captions.ElementAt(_selectedIndex);
                        return sel.Value;
                    }
                    else
                    {
                        // Example: with emptyLabel "Pick" and items A and B, index 1 reads
                        // captions[2], which is B.
                        return captions.ElementAt(_selectedIndex + 1).Value;
                    }
                }
                else
                {
                    return "";
                }
            }
            set 
            {
                this.ChangeByText(value);
            }
        }

        public string SelectedKey
        {
            get 
            {
                if (_selectedIndex > -1)
                {
                    if (emptyLabel == "")
                    {
                        KeyValuePair<string, string> sel = captions.ElementAt(_selectedIndex);
                        return sel.Key;
                    }
                    else
                    {
                        // Same one-step shift past the empty entry as SelectedText, returning the
                        // key instead of the caption.
                        return captions.ElementAt(_selectedIndex + 1).Key;
                    }
                }
                else
                {
                    return "";
                }
            }
            set 
            {
                this.ChangeByKey(value);
            }
        }

        

        /// <summary>
        /// Keeps the "__NONE__" entry in step: clearing the label removes entry 0, setting it where
        /// there was none inserts one, and changing it replaces entry 0 in place. The selection
        /// counts only real items, so it stays as it is.
        /// </summary>
        private void changeCaption(string newCaption) 
        {
            if (emptyLabel == newCaption)
            {
                return;
            }

            if (newCaption == "")
            {
                captions.RemoveAt(0);
                emptyLabel = "";
            }
            else if (emptyLabel == "")
            {
                captions.Insert(0, new KeyValuePair<string, string>("__NONE__", newCaption));
            }
            else
            {
                captions[0] = new KeyValuePair<string, string>("__NONE__", newCaption);
            }

            emptyLabel = newCaption;

        }

        /// <summary>
        /// Clear runs while emptyLabel is still empty, so no "__NONE__" entry is added there. The
        /// selected key is looked up before the empty entry is inserted; the index counts only
        /// real items, so the insert does not move it.
        /// </summary>
        private void Init(List<KeyValuePair<string, string>> data, string selectedKey, string emptyCaption) 
        {
            
            Clear();
            captions = new List<KeyValuePair<string, string>>(data);

            if (selectedKey != "")
            {
                // An unmatched key leaves the selection at -1. Any OnChange raised here reaches no
                // one, since no handler can be attached during construction.
                SelectedKey = selectedKey;
            }
            else
            {
                // The index is already -1 after Clear, so ChangeIndex returns at once.
                SelectedIndex = -1;
            }

            if (emptyCaption != "")
            {
                captions.Insert(0, new KeyValuePair<string, string>("__NONE__", emptyCaption));

                emptyLabel = emptyCaption;
            }

            this.InheritedContent = this.DrawInherited;
            SetSizeFromContent();
            this.AutoSize = false;
            // Like CheckBox, the combo is fixed at width 150, with a height taken from the style
            // for empty content plus vertical padding.
            this.Size = new Size(150, GetCurrentStyle().CalcHeight(new GUIContent(), 150) + GetCurrentStyle().padding.top + GetCurrentStyle().padding.bottom);
        }

        private List<KeyValuePair<string, string>> dictFromArr(string[] dataTexts) 
        {
            List<KeyValuePair<string, string>> retVal = new List<KeyValuePair<string, string>>();

            int i = 0;
            foreach (string s in dataTexts) 
            {
                // Keys come from position: {"Red", "Green"} becomes KEY_0/Red and KEY_1/Green.
                retVal.Add(new KeyValuePair<string, string>("KEY_" + i, s));
                i++;
            }

            return retVal;
        }

        private string[] arr() 
        {
            

            // Includes the empty entry's caption at 0 when there is one, which is why
            // DrawInherited shifts the index by one.
            string[] retVal = new string[captions.Count];
            int i = 0;
            foreach (KeyValuePair<string, string> item in captions) {
                retVal[i] = item.Value;
                i++;
            }

            return retVal;
        }

        private void DrawInherited()
        {
            int currentIndex = _selectedIndex;

            // Popup works on positions in captions, so the real-item index moves up one past the
            // empty entry. No selection (-1) then lands on 0 and shows the empty caption.
            if (EmptyLabel != "")
            {
                currentIndex += 1;
            }
            int newIndex = 0;

            if(AutoSize)
            {
                newIndex = EditorGUILayout.Popup(currentIndex, arr(), GetCurrentStyle());
            }
            else
            {
                // This overload is given no GUIStyle; only the sizing options come from Size and
                // the style's padding.
                newIndex = EditorGUILayout.Popup(currentIndex,
                    arr(),
                    GUILayout.Width(this.Size.Width - this.GetCurrentStyle().padding.left - this.GetCurrentStyle().padding.right),
                    GUILayout.Height(this.Size.Height - this.GetCurrentStyle().padding.top - this.GetCurrentStyle().padding.bottom));
            }
            


            // Picking the empty entry at position 0 turns into -1, which clears the selection.
            if (EmptyLabel != "")
            {
                newIndex -= 1;
            }

            if (newIndex != _selectedIndex)
            {
                SelectedIndex = newIndex;
            }
        }

        private void ChangeByText(string text) 
        {
            int i = 0;
            // Linear scan over all entries, the empty one included; the first match wins, so
            // duplicate captions resolve to the earliest. Matching the empty caption gives i - 1 =
            // -1 and clears the selection. No match changes nothing and raises no event.
            foreach (KeyValuePair<string, string> item in captions)
            {
                if (item.Value == text)
                {
                    if (emptyLabel == "")
                    {
                        ChangeIndex(i);
                    }
                    else
                    {
                        ChangeIndex(i - 1);
                    }
                    return;
                }
                i++;
            }
        }

        private void ChangeByKey(string text) 
        {
            int i = 0;
            // The same scan as ChangeByText but on keys. Add with autoSelect and Init's
            // selectedKey both select through it.
            foreach (KeyValuePair<string, string> item in captions)
            {
                if (item.Key == text)
                {
                    if (emptyLabel == "")
                    {
                        ChangeIndex(i);
                    }
                    else
                    {
                        ChangeIndex(i - 1);
                    }
                    return;
                }
                i++;
            }
        }

        private void ChangeIndex(int newIndex) 
        {
            if (newIndex == _selectedIndex)
            {
                return;
            }

            // cap ends up as the number of real items.
            int cap = captions.Count;

            if (emptyLabel != "")
            {
                cap = cap - 1;
            }

            // Only the upper bound is checked: with 3 real items, 2 is stored and 3 leaves the
            // index unchanged.
            if (newIndex == -1 || newIndex < cap)
            {
                _selectedIndex = newIndex;
            }

            // Raised whenever the requested index differed from the old one, after the range
            // check.
            if (OnChange != null)
            {
                OnChange(this);
            }
        }

        public void Add(string newKey, string newCaption, bool autoSelect = false ) 
        {
            // Appended after all existing entries, so the positions of current items and the
            // selection stay as they were.
            captions.Add(new KeyValuePair<string, string>(newKey, newCaption));

            if (autoSelect)
            {
                // Selection goes by key lookup, so if newKey already appears earlier, that earlier
                // entry is the one selected.
                SelectedKey = newKey;
            }
        }

        public void Remove(string key)
        {
            int current = 0;

            foreach (KeyValuePair<string, string> item in captions) {
                if (item.Key == key)
                {
                    // current is a position in captions; subtracting one when the empty entry
                    // exists turns it into a real-item index. A selection at or after the removed
                    // item moves down one. With A, B, C and C (2) selected, removing B leaves 1,
                    // which is still C. Removing the selected item itself selects the one before,
                    // or -1 from 0.
                    if (_selectedIndex >= (emptyLabel == "" ? current : current - 1))
                    {
                        _selectedIndex--;
                    }
                    captions.RemoveAt(current);
                    // Leaving the foreach right after RemoveAt stops enumeration of a list that
                    // was just modified, which List<T> would reject with an exception.
                    break;
                }
                current++;
            }
        }

        public void Remove(int index) 
        {
            // index is a raw captions position here, compared with _selectedIndex without the
            // empty-entry shift. Selected 3 and index 1 gives 2.
            if (_selectedIndex >= index)
            {
                _selectedIndex--;
            }
            captions.RemoveAt(index);
        }

        public void Clear() 
        {
            _selectedIndex = -1;
            captions.Clear();

            // Adds the empty entry back after clearing, so captions[0] stays the "__NONE__" item.
            // Clear raises no OnChange.
            if (emptyLabel != "")
            {
                captions.Add(new KeyValuePair<string, string>("__NONE__", emptyLabel));
            }
        }

        public override GUIStyle DefaultStyle()
        {
            return new GUIStyle(new GUIStyle(EditorStyles.popup) { padding = new RectOffset(5, 5, 2, 2)});
        }

        public override GUIContent GetContent()
        {
            // Text used for sizing: the selected caption, or the empty label when nothing is
            // selected.
            if (_selectedIndex > -1)
            {
                return new GUIContent(SelectedText);
            }
            else 
            {
                return new GUIContent(emptyLabel);
            }
        }
    }
}
