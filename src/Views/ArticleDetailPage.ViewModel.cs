/*
 * Adds to the article detail page a typed shortcut that reads its binding context as the article
 * detail view model.
 */
using System;
using System.Web;
using CommunityToolkit.Maui.ImageSources;
using HtmlAgilityPack;
using Microsoft.Maui.Controls.Shapes;
using CommunityToolkit.Maui.Alerts;
using RENVIREL.ViewModels;
using RENVIREL.Models;
using RENVIREL.Helpers;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Maui.Layouts;
using System.Data.Common;
using Microsoft.Maui.Graphics;
using RENVIREL.Resx;

namespace RENVIREL.Views;

public partial class ArticleDetailPage : ContentPage
{
    /// <summary>
    /// BindingContext is read again on every access, so this returns null while it is null and
    /// throws InvalidCastException if it holds any other type.
    /// </summary>
    public ArticleDetailVM ViewModel => (ArticleDetailVM)BindingContext;
}
