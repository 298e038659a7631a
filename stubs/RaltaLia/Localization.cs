// Stand-in for the maker's localization library (RaltaLia.Localization), written from the
// instrument's calls: the registered forms, their translation ids, and the language change.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace RaltaLia.Localization
{
    /// <summary>A form or panel whose texts are set again when the language changes.</summary>
    public interface ITranslatableContainer
    {
        void OnTranslate(object sender, EventArgs e);
    }

    public static class LVLanguage
    {
        private static Hashtable resourceManagers = new Hashtable();

        /// <summary>Each registered form with its LVLanguagePropertyProvider.</summary>
        public static Hashtable LanguagePropertyProviderHashtable = new Hashtable();

        public static void InitializeResourceManager()
        {
            resourceManagers = new Hashtable();
        }

        /// <summary>The manager of an assembly's Resources.Translation.Strings texts.</summary>
        public static ResourceManager GetTranslateResManager(Assembly assembly)
        {
            lock (resourceManagers)
            {
                ResourceManager manager = (ResourceManager)resourceManagers[assembly];
                if (manager == null)
                {
                    foreach (string name in assembly.GetManifestResourceNames())
                    {
                        if (name.EndsWith(".Resources.Translation.Strings.resources"))
                        {
                            manager = new ResourceManager(name.Substring(0, name.Length - ".resources".Length), assembly);
                        }
                    }
                    resourceManagers[assembly] = manager;
                }
                return manager;
            }
        }

        /// <summary>Sets the thread's UI culture, then translates every registered form.</summary>
        public static void SetLanguage(string language)
        {
            CultureInfo culture = CultureInfo.CreateSpecificCulture(language);
            Thread.CurrentThread.CurrentUICulture = culture;
            foreach (object form in new ArrayList(LanguagePropertyProviderHashtable.Keys))
            {
                ITranslatableContainer container = form as ITranslatableContainer;
                if (container != null)
                {
                    container.OnTranslate(form, EventArgs.Empty);
                }
            }
        }
    }

    /// <summary>Holds the translation id of each component of a form.</summary>
    public class LVLanguagePropertyProvider : Component
    {
        private readonly Hashtable ids = new Hashtable();

        public LVLanguagePropertyProvider(IContainer container)
        {
            container.Add(this);
        }

        public void SetTranslationID(object component, string id)
        {
            ids[component] = id;
        }

        public IDictionary TranslationIDs
        {
            get { return ids; }
        }
    }
}
