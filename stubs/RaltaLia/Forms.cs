// Stand-in for the maker's forms libraries (RaltaLia.Windows.Forms, RaltaLia.Windows.GuiComponents),
// written from the instrument's calls: the module form with its menu wiring and translation, the
// menu, the id provider, the table records and small controls.
using System;
using System.Collections;
using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;
using RaltaLia.Localization;

namespace RaltaLia.Windows.Forms
{
    /// <summary>Holds the command id of each menu item or button.</summary>
    public class LVIdPropertyProvider : Component
    {
        private readonly Hashtable ids = new Hashtable();

        public LVIdPropertyProvider(IContainer container)
        {
            container.Add(this);
        }

        public void SetId(object component, string id)
        {
            ids[component] = id;
        }

        public string GetId(object component)
        {
            return (string)ids[component];
        }
    }

    public class LVModuleMenuEventArgs : EventArgs
    {
        public LVModuleMenuEventArgs(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }

    /// <summary>A main menu that raises ItemClick with the clicked item's command id.</summary>
    public class LVModuleMenu : MainMenu
    {
        public LVIdPropertyProvider IdProvider { get; set; }

        public event EventHandler ItemClick;
        public event EventHandler ItemPopup;

        /// <summary>Hooks the click of every item that has an id, and the popup of every item.</summary>
        public void EnableItemEvents()
        {
            EnableItemEvents(MenuItems);
        }

        private void EnableItemEvents(Menu.MenuItemCollection items)
        {
            foreach (MenuItem item in items)
            {
                item.Popup += (sender, e) => ItemPopup?.Invoke(sender, e);
                string id = IdProvider == null ? null : IdProvider.GetId(item);
                if (id != null)
                {
                    item.Click += (sender, e) => ItemClick?.Invoke(sender, new LVModuleMenuEventArgs(id));
                }
                EnableItemEvents(item.MenuItems);
            }
        }
    }

    public class LVToolStrip : ToolStrip
    {
    }

    public class LVComboBox : ComboBox
    {
    }

    public static class LVThreadSafe
    {
        /// <summary>Closes a form on its own thread.</summary>
        public static void Close(Form form)
        {
            if (form.InvokeRequired)
            {
                form.Invoke(new MethodInvoker(form.Close));
            }
            else
            {
                form.Close();
            }
        }
    }

    /// <summary>One heading of the host's data table.</summary>
    [Serializable]
    public class LVRecordSetting
    {
        public LVRecordSetting(string instrument, string name, string mode, string unit, string option, string function)
        {
            Instrument = instrument;
            Name = name;
            Mode = mode;
            Unit = unit;
            Option = option;
            Function = function;
        }

        public string Instrument { get; private set; }
        public string Name { get; private set; }
        public string Mode { get; private set; }
        public string Unit { get; private set; }
        public string Option { get; private set; }
        public string Function { get; private set; }
    }

    /// <summary>One value of the host's data table.</summary>
    [Serializable]
    public class LVRecordData
    {
        public LVRecordData(string module, string name, float value)
        {
            Module = module;
            Name = name;
            Value = value;
        }

        public string Module { get; private set; }
        public string Name { get; private set; }
        public float Value { get; private set; }
    }

    /// <summary>
    /// Plain stand-in for the Windows window calls (user32), which this machine lacks: owner
    /// windows and focus are left to the window manager.
    /// </summary>
    public static class Win32
    {
        public const int GWW_HWNDPARENT = -8;

        public static IntPtr SetWindowLong(IntPtr hWnd, int index, IntPtr newLong)
        {
            return IntPtr.Zero;
        }

        public static long SetActiveWindow(long hWnd)
        {
            return 0;
        }

        public static long SetFocus(long hWnd)
        {
            return 0;
        }
    }

    /// <summary>Raised by a meter whose settings were changed from its menu.</summary>
    public class MeterEventArgs : EventArgs
    {
    }
}

namespace RaltaLia.Windows.GuiComponents
{
    /// <summary>
    /// A module's main form: help settings, the menu's clicks routed to OnMenuItemClick, and the
    /// translation of its registered components.
    /// </summary>
    public class LVModuleForm : Form, ITranslatableContainer
    {
        protected HelpProvider mHelpProvider = new HelpProvider();

        public string HelpFileName { get; set; }
        public string HelpKeyword { get; set; }
        public string HelpNamespace { get; set; }
        public HelpNavigator HelpNavigator { get; set; }

        protected virtual void Initialize()
        {
            RaltaLia.Windows.Forms.LVModuleMenu menu = Menu as RaltaLia.Windows.Forms.LVModuleMenu;
            if (menu != null)
            {
                menu.ItemClick += OnMenuItemClick;
            }
        }

        protected virtual void OnMenuItemClick(object sender, EventArgs e)
        {
        }

        protected virtual void OnMenuPopUp(object sender, EventArgs e)
        {
        }

        public ResourceManager GetRessMgr()
        {
            return LVLanguage.GetTranslateResManager(GetType().Assembly);
        }

        /// <summary>
        /// Sets each registered component's text from the resources by its translation id, then
        /// translates the child controls that are translatable containers.
        /// </summary>
        public virtual void OnTranslate(object sender, EventArgs e)
        {
            LVLanguagePropertyProvider provider = (LVLanguagePropertyProvider)LVLanguage.LanguagePropertyProviderHashtable[this];
            ResourceManager resources = GetRessMgr();
            if (provider != null && resources != null)
            {
                foreach (DictionaryEntry entry in provider.TranslationIDs)
                {
                    string text = resources.GetString((string)entry.Value);
                    if (text == null)
                    {
                        continue;
                    }
                    if (entry.Key is MenuItem)
                    {
                        ((MenuItem)entry.Key).Text = text;
                    }
                    else if (entry.Key is ToolStripItem)
                    {
                        ((ToolStripItem)entry.Key).Text = text;
                    }
                    else if (entry.Key is Control)
                    {
                        ((Control)entry.Key).Text = text;
                    }
                }
            }
            TranslateChildren(Controls, sender, e);
        }

        private static void TranslateChildren(Control.ControlCollection controls, object sender, EventArgs e)
        {
            foreach (Control control in controls)
            {
                if (control is ITranslatableContainer)
                {
                    ((ITranslatableContainer)control).OnTranslate(sender, e);
                }
                else
                {
                    TranslateChildren(control.Controls, sender, e);
                }
            }
        }
    }
}
