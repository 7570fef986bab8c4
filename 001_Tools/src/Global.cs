/*
 * Declares seven string constants, bodyData_1 through bodyData_7, whose values equal their own
 * names.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System;

namespace Tools
{
	public class Global
	{
		//储存Data信息
		public const string bodyData_1 = "bodyData_1";
		public const string bodyData_2 = "bodyData_2";
		public const string bodyData_3 = "bodyData_3";
		public const string bodyData_4 = "bodyData_4";
		public const string bodyData_5 = "bodyData_5";
		public const string bodyData_6 = "bodyData_6";
		/// <summary>
		/// Renaming a constant leaves its string value unchanged, so existing data stored under
		/// that string still matches.
		/// </summary>
		public const string bodyData_7 = "bodyData_7";

	}
}
