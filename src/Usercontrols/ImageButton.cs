/*
 * Button subclass that exposes an image Uri as a dependency property, so it can be bound and
 * styled; a change forces a re-render, and the static constructor makes the control use a style
 * keyed by its own type.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PelviRen.Usercontrols
{
    public class ImageButton : Button
    {

        public Uri ImageUri
        {
            get { return (Uri)GetValue(ImageUriProperty); }
            set { SetValue(ImageUriProperty, value); }
        }

        public static readonly DependencyProperty ImageUriProperty = DependencyProperty.Register("ImageUri", typeof(Uri), typeof(ImageButton), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        static ImageButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }
    }
}
