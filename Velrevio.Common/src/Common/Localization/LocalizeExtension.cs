/*
 * Two XAML markup extensions turn a Key into localized text from ResourceManager.Current when the
 * markup is loaded, and the second adds " *" to that text. The string is resolved once and does
 * not follow later language changes.
 */
using System;
using System.Windows.Markup;

namespace Velrevio.Common.Localization
{
    [MarkupExtensionReturnType(typeof(String))]
    public class LocalizeExtension : MarkupExtension
    {
        string _key = null;
        public LocalizeExtension() : base() { }
        public LocalizeExtension(string key) : base() { _key = key; }

        public string Key { get { return _key; } set { _key = value; } }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Key must be set before use, because a null key makes the dictionary lookup throw.
            return ResourceManager.Current.GetString(this._key);
        }
    }

    [MarkupExtensionReturnType(typeof(String))]
    public class LocalizeRequiredExtension : MarkupExtension
    {
        string _key = null;
        public LocalizeRequiredExtension() : base() { }
        public LocalizeRequiredExtension(string key) : base() { _key = key; }

        public string Key { get { return _key; } set { _key = value; } }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // For example, a key whose text is "Name" gives "Name *", and a missing key gives the
            // key itself plus " *".
            return ResourceManager.Current.GetString(this._key) + " *";
        }
    }
}
