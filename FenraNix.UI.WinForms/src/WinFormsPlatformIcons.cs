/*
 * Registers the WinForms object-browser images as the default icons for class, interface and
 * element, and for the field and property visibility variants. Each icon is given as a lambda, so
 * its ObjectBrowserControlIcons property is read when the lambda runs rather than during
 * registration.
 */
using FenraNix.UI.WinForms.Controls.Views;

namespace FenraNix.UI.WinForms
{
    public class WinFormsPlatformIcons : UIPlatformIcons
    {
        protected override void PrepareDefaultIcons()
        {
            SetDefaultIcon(UIPlatformIconsNames.Class, () => ObjectBrowserControlIcons.Class);
            SetDefaultIcon(UIPlatformIconsNames.Interface, () => ObjectBrowserControlIcons.Interface);
            SetDefaultIcon(UIPlatformIconsNames.Element, () => ObjectBrowserControlIcons.Element);

            // Fields come in six variants, namely private, protected and public, each with a
            // static form. The property block below mirrors the same six.
            SetDefaultIcon(UIPlatformIconsNames.FieldPrivate, () => ObjectBrowserControlIcons.FieldPrivate);
            SetDefaultIcon(UIPlatformIconsNames.FieldPrivateStatic, () => ObjectBrowserControlIcons.FieldPrivateStatic);
            SetDefaultIcon(UIPlatformIconsNames.FieldProtected, () => ObjectBrowserControlIcons.FieldProtected);
            SetDefaultIcon(UIPlatformIconsNames.FieldProtectedStatic, () => ObjectBrowserControlIcons.FieldProtectedStatic);
            SetDefaultIcon(UIPlatformIconsNames.FieldPublic, () => ObjectBrowserControlIcons.FieldPublic);
            SetDefaultIcon(UIPlatformIconsNames.FieldPublicStatic, () => ObjectBrowserControlIcons.FieldPublicStatic);

            SetDefaultIcon(UIPlatformIconsNames.PropertyPrivate, () => ObjectBrowserControlIcons.PropertyPrivate);
            SetDefaultIcon(UIPlatformIconsNames.PropertyPrivateStatic, () => ObjectBrowserControlIcons.PropertyPrivateStatic);
            SetDefaultIcon(UIPlatformIconsNames.PropertyProtected, () => ObjectBrowserControlIcons.PropertyProtected);
            SetDefaultIcon(UIPlatformIconsNames.PropertyProtectedStatic, () => ObjectBrowserControlIcons.PropertyProtectedStatic);
            SetDefaultIcon(UIPlatformIconsNames.PropertyPublic, () => ObjectBrowserControlIcons.PropertyPublic);
            SetDefaultIcon(UIPlatformIconsNames.PropertyPublicStatic, () => ObjectBrowserControlIcons.PropertyPublicStatic);

            // The base implementation runs only after all of the WinForms registrations above have
            // been made.
            base.PrepareDefaultIcons();
        }
    }
}
