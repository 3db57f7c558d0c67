using System;
using System.Collections.Generic;

/// <summary>
/// Text in the current locale (App.ins.locale).
/// </summary>
public static class JLang {
	public static string Get(string eng, string kor) {
		return App.ins.locale == App.Locale.Kor ? kor : eng;
	}

	/// <summary>The entry of the current locale, else the first one.</summary>
	public static string Get(List<JLangData> texts) {
		JLangData data = texts.Find(x => x.locale == App.ins.locale) ?? texts[0];
		return data.text;
	}
}

[Serializable]
public class JLangData {
	public App.Locale locale;
	public string text;

	public JLangData(App.Locale locale, string text) {
		this.locale = locale;
		this.text = text;
	}
}
