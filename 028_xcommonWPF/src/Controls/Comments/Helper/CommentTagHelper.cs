/*
 * Looks up a comment tag's description and image from the CommentTagAttribute on its enum field,
 * and loads the image from the library's Images folder through the shared image cache. Results are
 * stored per tag in two static dictionaries that are filled together, so reflection runs once for
 * each tag that has the attribute. Tags without the attribute get an empty description and no
 * image, and are looked up again on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls.Comments.Helper
{
    public static class CommentTagHelper
    {
        private static readonly Dictionary<CommentTagEnum, string> _tagDescriptions = new Dictionary<CommentTagEnum, string>();
        private static readonly Dictionary<CommentTagEnum, ImageSource> _tagImages = new Dictionary<CommentTagEnum, ImageSource>();

        private static Tuple<string, ImageSource> GetTagData(CommentTagEnum tag)
        {
            string description;
            ImageSource image;

            // Both dictionaries must hold the tag; an entry whose image is null still counts as
            // present.
            if (!_tagDescriptions.TryGetValue(tag, out description) || !_tagImages.TryGetValue(tag, out image))
            {
                var memInfo = typeof(CommentTagEnum).GetMember(tag.ToString());
                var listAttributes = memInfo[0].GetCustomAttributes(typeof(CommentTagAttribute), false);
                if (listAttributes.Any())
                {
                    var attribute = (CommentTagAttribute)listAttributes.First();
                    // An empty image name gives a null image, which is cached like any other
                    // result.
                    if (string.IsNullOrEmpty(attribute.ImageName))
                        image = null;
                    else
                        image = ImageSourceCache.Instance.GetImage("/x.common.wpf;component/Images/" + attribute.ImageName);
                    description = attribute.Description;

                    _tagImages[tag] = image;
                    _tagDescriptions[tag] = description;
                }
                else
                {
                    description = string.Empty;
                    image = null;
                }
            }

            return Tuple.Create(description, image);
        }

        public static string GetTagDescription(CommentTagEnum tag)
        {
            return GetTagData(tag).Item1;
        }

        public static ImageSource GetTagImage(CommentTagEnum tag)
        {
            return GetTagData(tag).Item2;
        }
    }
}
