// Stands in for EasyStorage's EasyStorageSettings and Language, part of the EasyStorage
// library, which cannot be had. The library used the supported languages for the text of its
// own prompts; this replacement shows no prompts, so there is no text to choose a language for.
using System;

namespace EasyStorage
{
    public enum Language
    {
        English
    }

    public static class EasyStorageSettings
    {
        public static void SetSupportedLanguages(params Language[] languages)
        {
        }
    }
}
