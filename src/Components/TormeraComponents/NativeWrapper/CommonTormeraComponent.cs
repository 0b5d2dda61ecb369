/*
 * Keeps a shared reference count so that XML parser and UI configuration setup runs only for the
 * first component, and parser cleanup only when the last one uninitializes.
 */
using System;
using TormeraComponents;
using ManagedInterfaces;
using System.Diagnostics.Contracts;
using Tormera.Common;
using TormeraItems;

unsafe internal class CommonTormeraComponent 
{
    public static int componentsCount = 0;

    public static void InitializeComponent(ITormeraSettings tormeraSettings)
    {
        if(componentsCount++ > 0)
            return;

        RipperExpFn.xmlInitParser();
        RipperExpFn.xmlCheckVersion(20631);
        *RipperExpFn.__xmlSaveNoEmptyTags() = 1;

        //UI Config
        IntPtr uiConfigPtr = tormeraSettings.getUnmanagedRSConfig();
        RSConfig* uiConfig = (RSConfig*)uiConfigPtr.ToPointer();
        IntPtr trans_str_p = tormeraSettings.getTranslatableStrings();
        RipperExpFn.TranslatableStrings_setTranslatableStringsCont((CTranslatableStrings*)trans_str_p.ToPointer());
        tormeraSettings.SetLanguageInDll((int)RS_TormeraLanguage.RS_Language_English);
        RipperExpFn.CUIConfig2_FillBusinessLogicConfig(uiConfig);
        RipperExpFn.CUIConfig2_fillButtonDialogData(uiConfig, false);
        RipperExpFn.CUIConfig2_ReadHistoryButtonConfig(uiConfig);
        RipperExpFn.CUIConfig2_FillSpyDialogConfig(uiConfig);
        RipperExpFn.CUIConfig2_FillPanelConfig(uiConfig);
    }

    public static void UninitializeComponent()
    {
        --componentsCount;
        if (componentsCount == 0)
            RipperExpFn.xmlCleanupParser();
    }
}
