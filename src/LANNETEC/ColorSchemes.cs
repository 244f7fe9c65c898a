/*
 * Supplies editor colours that follow the active editor skin, and fills textures with one solid
 * colour. Each colour property checks EditorGUIUtility.isProSkin on every read. It returns the
 * darker value for the Pro skin and the lighter one otherwise, so a caller that reads again after
 * a skin switch gets the matching shade.
 */
using UnityEditor;
using UnityEngine;

namespace LANNETEC
{
    public static class ColorSchemes
    {
        /// <summary>
        /// Fully transparent black, kept in one static field. Color is a struct, so each caller of
        /// Transparent receives its own copy.
        /// </summary>
        private static Color _transparent = new Color32(0, 0, 0, 0);

        public static Color Transparent
        {
            get 
            {
                return _transparent;
            }
        }

        public static Color BorderColor
        {
            get 
            {
                return EditorGUIUtility.isProSkin ? new Color32(31, 31, 31, 255) : new Color32(145, 145, 145, 255);
            }
        }

        public static Color BorderColorDarker 
        {
            get {
                return EditorGUIUtility.isProSkin ? new Color32(25, 25, 25, 255) : new Color32(130, 130, 130, 255);
            }
        }

        public static Color BackgroundColor
        {
            get 
            {
                return EditorGUIUtility.isProSkin ? new Color32(55, 55, 55, 255) : new Color32(194, 194, 194, 255);
            }
        }

        public static Color BackgroundColorLighter 
        {
            get {
                return EditorGUIUtility.isProSkin ? new Color32(62, 62, 62, 255) : new Color32(221, 221, 221, 255);
            }
        }

        public static Color BackgroundColorDarker 
        {
            get {
                return EditorGUIUtility.isProSkin ? new Color32(41, 41, 41, 255) : new Color32(162, 162, 162, 255);
            }
        }

        public static Color SelectionColor 
        {
            get {
                return EditorGUIUtility.isProSkin ? new Color32(61, 96, 145, 255) : new Color32(62, 125, 231, 255);
            }
        }

        /// <summary>
        /// Overwrites every pixel with one colour. GetPixels and SetPixels only work on a texture
        /// that is readable. Apply then uploads the edited pixels; without it the drawn texture
        /// would keep its old contents.
        /// </summary>
        public static void FillTexture(Texture2D texture, Color color) 
        {
            Color[] pixels = texture.GetPixels();
            for (int i = 0; i < pixels.Length; i++) 
            {
                pixels[i] = color;
            }
            texture.SetPixels(pixels);
            texture.Apply();
        }
    }
}
