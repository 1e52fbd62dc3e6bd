/*
 * Checks that LocalizationManager lists the languages of the Localization table loaded through
 * Resources, and that Get translates into the language chosen by SetLanguage. SetLanguage returns
 * an enumerator, which Run drains in a single call. A key with no entry in the current language
 * comes back unchanged, null gives null, and an unknown language name leaves the current language
 * as it was.
 */
using System;
using System.Collections.Generic;
using RenveDor.Localization;
using UnityEngine;
using Xunit;

// RenveDor's LocalizationManager reads the translations of the current language from the Localization table.
public class LocalizationTests : GameTest
{
    [Fact]
    public void TheShippedTableLoadsThroughResources()
    {
        Assert.Equal(new List<string> { "English", "日本語", "한국어" }, LocalizationManager.Languages);
        Run(LocalizationManager.SetLanguage("한국어"));
        Assert.Equal("On", LocalizationManager.Get("On"));
    }

    /// <summary>
    /// Steps the routine to its end inside the call, with no frames, so SetLanguage's effect is
    /// complete before the next assertion.
    /// </summary>
    static void Run(System.Collections.IEnumerator routine)
    {
        while (routine.MoveNext()) { }
    }

    [Fact]
    public void GetTranslatesIntoTheCurrentLanguageAndKeepsUnknownTexts()
    {
        var table = Resources.Load<LocalizationTable>("Localization"); // a translation for a shipped language
        // The entry is added to the loaded table asset itself, at index 1, which is 日本語 in the
        // listed order. Switching to that language then makes Get return the new value.
        table.languages[1].entries.Add(new LocalizationTable.Entry { key = "On", value = "オン" });
        Run(LocalizationManager.SetLanguage("English"));
        Assert.Equal("On", LocalizationManager.Get("On"));

        int changes = 0;
        Action changed = () => changes++;
        LocalizationManager.LANGUAGE_CHANGED_EVENT += changed;
        Run(LocalizationManager.SetLanguage("日本語"));
        LocalizationManager.LANGUAGE_CHANGED_EVENT -= changed;

        Assert.Equal(1, changes);
        Assert.Equal("日本語", LocalizationManager.Language);
        Assert.Equal("オン", LocalizationManager.Get("On"));
        Assert.Equal("Off", LocalizationManager.Get("Off"));
        Assert.Null(LocalizationManager.Get(null));

        Run(LocalizationManager.SetLanguage("Klingon"));
        Assert.Equal("日本語", LocalizationManager.Language);
        // Ends on English, the language the first assertions of this test start from.
        Run(LocalizationManager.SetLanguage("English"));
    }
}
