/*
 * Holds the bindable state for one template entry in the template selector. Each setter stores the
 * new value and raises OnPropertyChanged only when the value actually differs, so assigning an
 * equal value refreshes no bindings. Title is the one computed property: it stores a resource key
 * and looks up the display text through ResourceManager.Current on every read. The other
 * properties are plain stored values that outside code fills in; nothing here ties them to one
 * another.
 */
using Velrevio.Common;
using Velrevio.Common.Localization;
using System.Text;
using System.Windows.Input;

namespace Velrevio.Ribbon.TemplateSelector
{
    /// <summary>
    /// Represents template for view model of Velrevio.Ribbon.TemplateSelector
    /// </summary>
    public class TemplateViewModel : ViewModel
    {
        /// <summary>
        /// Holds a resource key, not display text, and the setter's equality check compares keys.
        /// </summary>
        string _Title;
        /// <summary>
        /// Get or Set Title of the Template
        /// </summary>
        public string Title
        {
            // Translates on every read, so the text reflects the resources that are current at the
            // moment the binding reads it.
            get { return ResourceManager.Current.GetString(_Title); }
            set
            {
                if (_Title != value)
                {
                    _Title = value;
                    // The string passed must match the property name exactly; renaming a property
                    // without updating its string breaks that property's binding updates without
                    // any compile error.
                    OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// The command is supplied from outside; this class only stores it and announces the
        /// change.
        /// </summary>
        ICommand _DeleteCustomTemplate;
        public ICommand DeleteCustomTemplate
        {
            get { return _DeleteCustomTemplate; }
            set
            {
                if (_DeleteCustomTemplate != value)
                {
                    _DeleteCustomTemplate = value;
                    OnPropertyChanged("DeleteCustomTemplate");
                }
            }
        }

        bool _DeleteTemplate;
        public bool DeleteTemplate
        {
            get { return _DeleteTemplate; }
            set
            {
                if (_DeleteTemplate != value)
                {
                    _DeleteTemplate = value;
                    OnPropertyChanged("DeleteTemplate");
                }
            }
        }

        string _TemplateFileUrl;
        /// <summary>
        /// Get or Set Template file location
        /// </summary>
        public string TemplateFileUrl
        {
            get { return _TemplateFileUrl; }
            set
            {
                if (_TemplateFileUrl != value)
                {
                    _TemplateFileUrl = value;
                    OnPropertyChanged("TemplateFileUrl");
                }
            }
        }

        string _PreviewImageUrl;
        /// <summary>
        /// Get or Set Template preview image url
        /// </summary>
        public string PreviewImageUrl
        {
            get { return _PreviewImageUrl; }
            set
            {
                if (_PreviewImageUrl != value)
                {
                    _PreviewImageUrl = value;
                    OnPropertyChanged("PreviewImageUrl");
                }
            }
        }

        string _TemplateIconUrl;
        /// <summary>
        /// Get or Set Template icon url
        /// </summary>
        public string TemplateIconUrl
        {
            get { return _TemplateIconUrl; }
            set
            {
                if (_TemplateIconUrl != value)
                {
                    _TemplateIconUrl = value;
                    OnPropertyChanged("TemplateIconUrl");
                }
            }
        }

        /// <summary>
        /// Set independently of TemplateIconUrl; assigning a URL does not update this flag.
        /// </summary>
        bool _HasIcon;
        public bool HasIcon
        {
            get{return _HasIcon;}
            set
            {
                if (_HasIcon != value)
                {
                    _HasIcon = value;
                    OnPropertyChanged("HasIcon");
                }
            }
        }

        /// <summary>
        /// Likewise independent of PreviewImageUrl; callers must keep the two consistent
        /// themselves.
        /// </summary>
        bool _HasPreview;
        public bool HasPreview
        {
            get { return _HasPreview; }
            set
            {
                if (_HasPreview != value)
                {
                    _HasPreview = value;
                    OnPropertyChanged("HasPreview");
                }
            }
        }

        /// <summary>
        /// Stored as given, with no translation, unlike Title.
        /// </summary>
        string _BoardTemplate;
        /// <summary>
        /// Get or Set Board template
        /// </summary>   
        public string BoardTemplate
        {
            get { return _BoardTemplate; }
            set
            {
                if (_BoardTemplate != value)
                {
                    _BoardTemplate = value;
                    OnPropertyChanged("BoardTemplate");
                }
            }
        }
    }
}
