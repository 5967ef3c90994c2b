/*
 * Scans template folders on disk and builds view models for board template files with the ".lean"
 * extension. Each template is paired with optional preview and icon images, which are found by
 * name. LoadTemplates reads one flat folder under the user's or the shared documents folder.
 * LoadGroupedTemplates turns the configured templates folder's subfolders, with the custom
 * templates folder placed first, into named groups. DeleteTemplate removes a ".lean" file from the
 * custom templates folder. Images are named "<title>_preview.png" and "<title>_icon.png", and
 * those named after custom_board_template_v1 serve as the fallback.
 */
using Velrevio.Common.FileSystem;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Velrevio.Ribbon.TemplateSelector
{
    public static class TemplateHelper
    {
        /// <summary>
        /// Returns null, not an empty list, when neither the personal nor the common documents
        /// folder holds the templates folder. The personal one is tried first and wins when both
        /// exist.
        /// </summary>
        public static List<TemplateViewModel> LoadTemplates()
        {
            string templatesFolder = "\\Velrevio\\Templates";
            string customTemplateFileName = "custom_board_template_v1";

            // The folder constant begins with a backslash, so plain concatenation gives a path
            // such as "C:\Users\me\Documents\Velrevio\Templates".
            string templatesFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + templatesFolder;
            if (!Directory.Exists(templatesFolderPath))
            {
                templatesFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) + templatesFolder;
                if (!Directory.Exists(templatesFolderPath)) return null;
            }

            List<TemplateViewModel> templates = new List<TemplateViewModel>();
            DirectoryInfo dir = new DirectoryInfo(templatesFolderPath);
            // One listing serves both purposes: the loop picks out template files, and the same
            // list is searched for their images, so images must sit beside the templates.
            List<FileInfo> files = new List<FileInfo>(dir.GetFiles());
            foreach (FileInfo file in files)
            {
                if (file.Extension == ".lean")
                {
                    TemplateViewModel template = new TemplateViewModel();

                    template.TemplateFileUrl = file.FullName;
                    // The title is the file name with its extension removed, e.g. "kanban.lean"
                    // gives "kanban", which then names the images "kanban_preview.png" and
                    // "kanban_icon.png".
                    template.Title = file.Name.Replace(file.Extension, "");

                    // The preview lookup runs in three steps: an image named after the template,
                    // else the custom_board_template_v1 preview in the same folder, else null.
                    // Names are compared with ==, so matching is case-sensitive.
                    FileInfo previewImage = files.Where(f => f.Name == template.Title + "_preview.png").FirstOrDefault();
                    if (previewImage != null)
                    {
                        template.PreviewImageUrl = previewImage.FullName;
                    }
                    else if (previewImage == null && files.Where(f => f.Name == customTemplateFileName + "_preview.png").FirstOrDefault() != null)
                    {
                        // Single meets exactly one match here, because file names within one
                        // folder are unique and the check just above proved one exists.
                        template.PreviewImageUrl = files.Where(f => f.Name == customTemplateFileName + "_preview.png").Single().FullName;
                    }
                    else
                    {
                        template.PreviewImageUrl = null;
                    }

                    // Icons follow the same three-step lookup as previews, with the "_icon.png"
                    // suffix.
                    FileInfo iconImage = files.Where(f => f.Name == template.Title + "_icon.png").FirstOrDefault();
                    if (iconImage != null)
                    {
                        template.TemplateIconUrl = iconImage.FullName;
                    }
                    else if (iconImage == null && files.Where(f => f.Name == customTemplateFileName + "_icon.png").FirstOrDefault() != null)
                    {
                        template.TemplateIconUrl = files.Where(f => f.Name == customTemplateFileName + "_icon.png").Single().FullName;
                    }
                    else
                    {
                        template.TemplateIconUrl = null;
                    }

                    templates.Add(template);
                }
            }

            return templates;
        }

        /// <summary>
        /// Deletes "&lt;title&gt;.lean" from the custom templates folder and reports success. Only
        /// the title takes part in the case-sensitive match, and the group name argument is not
        /// used in the lookup. False comes back when the folder is missing, no file matches, or the
        /// delete throws. Image files named after the template are left in place.
        /// </summary>
        public static bool DeleteTemplate(string GroupName, string title)
        {
            string customTemplates = VelrevioFileSystem.CustomTemplatesFolder;
            if (!Directory.Exists(customTemplates))
            {
                return false;
            }

            DirectoryInfo dir = new DirectoryInfo(customTemplates);
            List<FileInfo> files = new List<FileInfo>(dir.GetFiles());
            foreach (FileInfo f in files)
            {
                if (f.Name.Equals(title + ".lean"))
                {
                    try
                    {
                        f.Delete();
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when the templates folder is missing. Otherwise it returns one group, named
        /// after its folder, for each folder holding at least one ".lean" file. Folders without
        /// templates produce no group, so the list can be empty.
        /// </summary>
        public static List<TemplateGroupViewModel> LoadGroupedTemplates()
        {
            string templatesFolder = VelrevioFileSystem.TemplatesFolder;
            string customTemplateFileName = "custom_board_template_v1";

            string templatesFolderPath = templatesFolder;
            if (!Directory.Exists(templatesFolderPath))
            {
                return null;
            }

            List<TemplateGroupViewModel> templates = new List<TemplateGroupViewModel>();
            DirectoryInfo dir = new DirectoryInfo(templatesFolderPath);
            // Only the root folder's own files are kept here; they supply the fallback images for
            // every group.
            List<FileInfo> files = new List<FileInfo>(dir.GetFiles());

            List<DirectoryInfo> groups = new List<DirectoryInfo>(dir.GetDirectories());
            // Inserted at index 0, the custom templates folder comes first in the result whenever
            // it holds templates, and UpdateTemplates selects the first group.
            groups.Insert(0, new DirectoryInfo(VelrevioFileSystem.CustomTemplatesFolder));
            foreach (var group in groups)
            {
                List<FileInfo> groupFiles = new List<FileInfo>(group.GetFiles());
                if (!groupFiles.Any(o => o.Extension == ".lean"))
                {
                    continue;
                }
                TemplateGroupViewModel groupVM = new TemplateGroupViewModel();
                groupVM.GroupName = group.Name;
                groupVM.Templates = new System.Collections.ObjectModel.ObservableCollection<TemplateViewModel>();
                foreach (FileInfo file in groupFiles)
                {
                    if (file.Extension == ".lean")
                    {
                        TemplateViewModel template = new TemplateViewModel();

                        template.TemplateFileUrl = file.FullName;

                        string originalName = file.Name.Replace(file.Extension, "");
                        template.Title = originalName;

                        // A template's own images are looked up in its group folder. When they are
                        // absent, the custom_board_template_v1 images from the root folder stand
                        // in, and failing both the URL stays null.
                        FileInfo previewImage = groupFiles.Where(f => f.Name == originalName + "_preview.png").FirstOrDefault();
                        if (previewImage != null)
                        {
                            template.PreviewImageUrl = previewImage.FullName;
                        }
                        else if (previewImage == null && files.Any(f => f.Name == customTemplateFileName + "_preview.png"))
                        {
                            template.PreviewImageUrl = files.Where(f => f.Name == customTemplateFileName + "_preview.png").Single().FullName;
                        }
                        else
                        {
                            template.PreviewImageUrl = null;
                        }

                        FileInfo iconImage = groupFiles.Where(f => f.Name == originalName + "_icon.png").FirstOrDefault();
                        if (iconImage != null)
                        {
                            template.TemplateIconUrl = iconImage.FullName;
                        }
                        else if (iconImage == null && files.Any(f => f.Name == customTemplateFileName + "_icon.png"))
                        {
                            template.TemplateIconUrl = files.Where(f => f.Name == customTemplateFileName + "_icon.png").Single().FullName;
                        }
                        else
                        {
                            template.TemplateIconUrl = null;
                        }

                        groupVM.Templates.Add(template);
                    }
                }
                templates.Add(groupVM);
            }
            return templates;
        }
    }
}
