/*
 * Builds display text from message master records. GetParam looks up MstMessage by ID, and
 * GetTitle and GetMessage pass the chosen field through ReplaceTemplate. That method swaps #{key}
 * markers for supplied values and turns the two-character sequence \n into real line breaks. The
 * key/value overloads wrap their arguments in a dictionary. When GetParam gives null, the fixed
 * strings "title" and "message" are returned.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class MessageManager
{
	/// <summary>メッセージマスターの ID</summary>
	public static class Id
	{
		public const int Continue = 10005;
		public const int ContinueConfirm = 10014;
		public const int Continue_Vel = 10019;
	}

	/// <summary>
	/// メッセージ内テンプレートを置換する。
	/// </summary>
	/// <param name="message">置換を行う対象文字列。</param>
	/// <param name="templateValues">テンプレート置換を行う場合、置換文字列一覧。</param>
	/// <returns>置換後文字列。</returns>
	public static string ReplaceTemplate(string message, Dictionary<string, string> templateValues)
	{
		// With no values, only escaped "\n" sequences are converted.
		if(templateValues == null || templateValues.Count == 0)
		{
			return (message == null) ? message : message.Replace("\\n", "\n");
		}
		
		// テンプレート置換
		Regex regex = new Regex(@"#\{(?<template>.*?)\}", RegexOptions.Multiline);
		message = regex.Replace(message, delegate(Match match) {
			string templateKey = match.Groups["template"].Value;
			string replaceString;
			if (templateValues.TryGetValue(templateKey, out replaceString)) {
				return replaceString;
			} else {
				// Keys with no entry stay in the text as written; for example, "#{name}" remains
				// when the dictionary has no "name".
				return match.Value;
			}
		});
		
		// 改行コード対応
		return message.Replace("\\n", "\n");
	}

	public static MstMessage.Param GetParam(int id)
	{
		if (MstMessage.instance != null) {
			return MstMessage.instance.Search(id);
		}
		return null;
	}

	public static string GetTitle(int id, Dictionary<string, string> templateValues = null)
	{
		var p = GetParam(id);
		return (p == null) ? "title" : MessageManager.ReplaceTemplate(GetParam(id).title, templateValues);
	}

	public static string GetMessage(int id, Dictionary<string, string> templateValues = null)
	{
		var p = GetParam(id);
		return (p == null) ? "message" : MessageManager.ReplaceTemplate(GetParam(id).message, templateValues);
	}

	public static string GetTitle(int id, string key, string value)
	{
		return MessageManager.GetTitle(id, new Dictionary<string, string> { { key, value } });
	}

	public static string GetMessage(int id, string key, string value)
	{
		return MessageManager.GetMessage(id, new Dictionary<string, string> { { key, value } });
	}

	/// <summary>
	/// The collection initializer adds each pair with Add, so passing the same key twice throws
	/// ArgumentException.
	/// </summary>
	public static string GetMessage(int id, string key1, string value1, string key2, string value2)
	{
		return MessageManager.GetMessage(id, new Dictionary<string, string> {
			{ key1, value1 },
			{ key2, value2 },
		});
	}
}
