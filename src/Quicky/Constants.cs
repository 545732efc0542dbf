/*
 * Fixed values for quick translate: trial length and popup reopen grace.
 */
using System;

namespace DeepL.ViewModels.Quicky;

public static class Constants
{
    public const int TryDeepLProDays = 30;
    
    public static readonly TimeSpan PopupCloseGraceTime = TimeSpan.FromMilliseconds(150);
}
