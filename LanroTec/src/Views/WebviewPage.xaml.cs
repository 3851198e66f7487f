/*
 * Shows server-supplied HTML in a WebView, with the page titled from the same object. The
 * constructor picks that HTML or a fallback notice. WrapInStyledHtml wraps it in a full document
 * with a stylesheet chosen per platform. The result becomes the WebView's HtmlWebViewSource.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanroTec.Models;

using LanroTec.Views.ContentViews;

namespace LanroTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Webview : ContentPage
    {
        public Webview(ImpulsWebview webviewDto)
        {
            InitializeComponent();
            BindingContext = this;

            var htmlSource = new HtmlWebViewSource();

            // A null DTO leaves the title unset and shows a fixed German-language notice that the
            // data could not be loaded.
            if(webviewDto != null)
            {
                Title = webviewDto.Title;
                htmlSource.Html = WrapInStyledHtml(webviewDto.Html);
            } else
            {
                htmlSource.Html = WrapInStyledHtml("<p>Die Daten konnten nicht geladen werden, bitte versuchen Sie es später erneut.</p>");
            }

            
            ImpulsWebView.Source = htmlSource;
            ImpulsWebView.Reload();        
        }

        private string WrapInStyledHtml(string htmlContent)
        {
            // Braces in this template other than {0} and {1} would make String.Format throw.
            // Braces in the inserted CSS are safe because arguments are not parsed.
            var templateHtml =
                @"<html>
                            <head>
                                <style type=""text/css"">
                                    {0}
                                </style>
                            </head>
                            <body>
                                {1}
                            <body>
                        </html>";
            
            string style;

            // Every platform other than iOS gets the Android stylesheet.
            if (Device.RuntimePlatform == Device.iOS)
                style = GetIOSStyle();
            else
                style = GetAndroidStyle();

            // A null htmlContent formats as an empty string, giving an empty body.
            return String.Format(templateHtml, style, htmlContent);
        }

        string GetIOSStyle()
        {
            return @"
@font-face {
  font-family: ""OpenSans-Bold"";
  src: url('Fonts/OpenSansBold.ttf');
}
@font-face {
  font-family: ""OpenSans-Regular"";
  src: url('Fonts/OpenSansRegular.ttf');
}

body {
  margin-left: 2em;
  margin-right: 2em;
  font-size: 20pt;
  font-family: 'OpenSans-Regular';
}

body strong {
  margin-left: 2em;
  margin-right: 2em;
  font-family: 'OpenSans-Bold';
  font-size: 22pt;
}
                    ";
        }

        /// <summary>
        /// Unlike GetIOSStyle, this sets no body margins, uses 12pt/13pt instead of 20pt/22pt, and
        /// loads fonts from a lowercase 'fonts/' path.
        /// </summary>
        string GetAndroidStyle()
        {
            return @"
@font-face {
  font-family: ""freight-sans"";
  src: url('fonts/FreightSansBold.otf');
}
@font-face {
  font-family: ""OpenSans-Bold"";
  src: url('fonts/OpenSansBold.ttf');
}
@font-face {
  font-family: ""OpenSans-Regular"";
  src: url('fonts/OpenSansRegular.ttf');
}

body {
  font-size: 12pt;
  font-family: 'OpenSans-Regular';
}

body strong {
  font-family: 'OpenSans-Bold';
  font-size: 13pt;
}
                    ";
        }     
    }
}
