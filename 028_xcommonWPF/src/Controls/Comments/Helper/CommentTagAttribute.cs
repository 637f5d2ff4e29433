/*
 * Attribute placed on comment tag enum fields to carry a display description and an image file
 * name, at most one per field.
 */
using System;

namespace x.common.WPF.Controls.Comments.Helper
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    internal class CommentTagAttribute : Attribute
    {
        public string Description;
        public string ImageName;

        public CommentTagAttribute(string description, string imageName)
        {
            Description = description;
            ImageName = imageName;
        }
    }
}
