/*
 * Expands %KEY% tokens in path text into folder or asset paths kept in Settings, with a default
 * path supplied for every key. Resolve substitutes each known key in turn. Get wraps a bare key in
 * percent signs and resolves it. Each public key constant names both a Settings entry and a token.
 */
using UnityEngine;

namespace LANNETEC.Engine
{
	public static class Path {
		/// <summary>
		/// Project-relative defaults, handed to Settings.GetOrSet alongside the matching key below.
		/// </summary>
		private const string DEFAULT_OUTPUT_CACHE_CLASSES_PATH = "Assets/Unity++ Game/CACHE/Classes";
		private const string DEFAULT_OUTPUT_CACHE_CLASSES_DB = "Assets/Unity++ Game/CACHE/ClassesDB.asset";
		private const string DEFAULT_OUTPUT_CACHE_PROPERTIES_PATH = "Assets/Unity++ Game/CACHE/Properties";
		private const string DEFAULT_OUTPUT_CACHE_PROPERTIES_DB = "Assets/Unity++ Game/CACHE/PropertiesDB.asset";
		private const string DEFAULT_OUTPUT_CACHE_TEMPLATES_PATH = "Assets/Unity++ Game/CACHE/Templates";
		private const string DEFAULT_OUTPUT_CACHE_TEMPLATES_DB = "Assets/Unity++ Game/CACHE/TemplatesDB.asset";
		private const string DEFAULT_OUTPUT_CLASSES = "Assets/Unity++ Game/Classes";
		private const string DEFAULT_OUTPUT_TEMPLATES = "Assets/Unity++ Game/Templates";
		private const string DEFAULT_OUTPUT_PREFABS = "Assets/Unity++ Game/Prefabs";
		private const string DEFAULT_COMPILER_DB = "Assets/Unity++ Game/CACHE/CompilerDB.asset";
		
		/// <summary>
		/// These strings are both Settings keys and, once wrapped by Token, the placeholders
		/// searched for in paths.
		/// </summary>
		public const string KEY_OUTPUT_CACHE_CLASSES_PATH = "LANNETEC_Output_Cache_Classes";
		public const string KEY_OUTPUT_CACHE_CLASSES_DB = "LANNETEC_Output_Cache_Classes_DB";
		public const string KEY_OUTPUT_CACHE_PROPERTIES_PATH = "LANNETEC_Output_Cache_Properties";
		public const string KEY_OUTPUT_CACHE_PROPERTIES_DB = "LANNETEC_Output_Cache_Properties_DB";
		public const string KEY_OUTPUT_CACHE_TEMPLATES_PATH = "LANNETEC_Output_Cache_Templates";
		public const string KEY_OUTPUT_CACHE_TEMPLATES_DB = "LANNETEC_Output_Cache_Templates_DB";
		public const string KEY_OUTPUT_CLASSES = "LANNETEC_Output_Classes";
		public const string KEY_OUTPUT_TEMPLATES = "LANNETEC_Output_Templates";
		public const string KEY_OUTPUT_PREFABS = "LANNETEC_Output_Prefabs";
		public const string KEY_COMPILER_DB = "LANNETEC_Compiler_DB";
		
		/// <summary>
		/// Every call goes through Settings.GetOrSet for all ten keys, even those absent from the
		/// text. Text without any %KEY% token comes back unchanged. Because each token ends with %,
		/// "%LANNETEC_Output_Classes%" never matches inside a longer key's token.
		/// </summary>
		public static string Resolve(string path) {
			string newPath = path;
			newPath = ResolveToken (newPath, KEY_OUTPUT_CACHE_CLASSES_DB, DEFAULT_OUTPUT_CACHE_CLASSES_DB);
			newPath = ResolveToken (newPath, KEY_OUTPUT_CACHE_CLASSES_PATH, DEFAULT_OUTPUT_CACHE_CLASSES_PATH);
			newPath = ResolveToken (newPath, KEY_OUTPUT_CACHE_PROPERTIES_PATH, DEFAULT_OUTPUT_CACHE_PROPERTIES_PATH);
			newPath = ResolveToken (newPath, KEY_OUTPUT_CACHE_PROPERTIES_DB, DEFAULT_OUTPUT_CACHE_PROPERTIES_DB);
			newPath = ResolveToken (newPath, KEY_OUTPUT_CACHE_TEMPLATES_PATH, DEFAULT_OUTPUT_CACHE_TEMPLATES_PATH);
			newPath = ResolveToken (newPath, KEY_OUTPUT_CACHE_TEMPLATES_DB, DEFAULT_OUTPUT_CACHE_TEMPLATES_DB);
			newPath = ResolveToken (newPath, KEY_OUTPUT_CLASSES, DEFAULT_OUTPUT_CLASSES);
			newPath = ResolveToken (newPath, KEY_OUTPUT_TEMPLATES, DEFAULT_OUTPUT_TEMPLATES);
			newPath = ResolveToken (newPath, KEY_OUTPUT_PREFABS, DEFAULT_OUTPUT_PREFABS);
			newPath = ResolveToken (newPath, KEY_COMPILER_DB, DEFAULT_COMPILER_DB);

			return newPath;
		}

		private static string ResolveToken(string text, string tokenTxt, string defValue) {
			// Takes the value Settings.GetOrSet returns for the key, with defValue as the default,
			// and replaces every occurrence of the wrapped token.
			string path = Settings.GetOrSet (tokenTxt, defValue);
			return text.Replace (Token(tokenTxt), path);
		}

		/// <summary>
		/// Example: Token("LANNETEC_Compiler_DB") returns "%LANNETEC_Compiler_DB%".
		/// </summary>
		public static string Token(string text) {
			return "%" + text + "%";
		}

		/// <summary>
		/// Example: Get("LANNETEC_Output_Cache_Templates") resolves "%LANNETEC_Output_Cache_Templates%" to
		/// the stored templates folder.
		/// </summary>
		public static string Get(string tokenText) {
			return Resolve(Token(tokenText));
		}
	}
}
