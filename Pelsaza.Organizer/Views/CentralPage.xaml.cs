/*
 * Draws three tinted image tiles with SkiaSharp and opens a page when one is tapped. Each paint
 * handler loads an embedded image and a four-color palette and hands them to PaintCanvasOverlay,
 * which layers a horizontal black fade, a vertical color gradient and the image. The shared
 * progress field sets how far the fade reaches, and OpenNewPage steps it down while redrawing the
 * tapped canvas before pushing the next page. isOpening blocks a second open while one is still
 * animating.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Pelsaza.Organizer.Extensions;
using Pelsaza.Organizer.Utils;
using Pelsaza.Organizer.ViewModels.Base;
using Plugin.Permissions.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelsaza.Organizer.Views {
   [XamlCompilation(XamlCompilationOptions.Compile)]
   public partial class CentralPage: ContentPage {
      private readonly IUserDialogs userDialogs;
      /// <summary>
      /// Set while an open animation and push are in progress, so repeated taps are ignored until
      /// the push completes.
      /// </summary>
      private bool isOpening;
      /// <summary>
      /// Scales the end of the black fade; all three canvases read it, but only the tapped one is
      /// redrawn during an open.
      /// </summary>
      private float progress = 1f;

      public CentralPage () {
         InitializeComponent ();

         userDialogs = ViewModelLocator.Resolve<IUserDialogs> ();
      }

      private void OnCanvasViewPaintSurface (object sender, SKPaintSurfaceEventArgs args) {
         // The resource is loaded again on every paint of this canvas.
         var bitmap = typeof(CentralPage).LoadBitmapResource ("Pelsaza.Organizer.Media.phone_orig.jpg");
         var colors = new SKColor [] {
            new SKColor (0xC0, 0x39, 0x2B), // alizarin
            new SKColor (0xD0, 0x3E, 0x2F), // alizarin darker
            new SKColor (0xD4, 0x4C, 0x3E), // alizarin lighter
            new SKColor (0xD7, 0x5B, 0x4E), // peach fuzz like darker
         };

         PaintCanvasOverlay (sender, args, bitmap, colors);
      }

      private void OnCanvasViewPaintSurfaceBottom (object sender, SKPaintSurfaceEventArgs args) {
         var bitmap = typeof(CentralPage).LoadBitmapResource ("Pelsaza.Organizer.Media.handshake.jpg");
         var colors = new SKColor [] {
            new SKColor (0x28, 0x82, 0xB7), // belize hole
            new SKColor (0x2C, 0x8D, 0xC7), // belize hole darker
            new SKColor (0x34, 0x98, 0xD3), // belize hole lighter
            new SKColor (0x44, 0xA0, 0xD6), // peach fuzz like darker
         };

         PaintCanvasOverlay (sender, args, bitmap, colors);
      }

      private void OnCanvasViewPaintSurfaceErp (object sender, SKPaintSurfaceEventArgs args) {
         var bitmap = typeof(CentralPage).LoadBitmapResource ("Pelsaza.Organizer.Media.erp.jpg");
         var colors = new SKColor [] {
            new SKColor (0x9B, 0x59, 0xB6), // amathyst
            new SKColor (0xA3, 0x67, 0xBC), // amathyst darker
            new SKColor (0xAB, 0x74, 0xC2), // amathyst lighter
            new SKColor (0xB4, 0x82, 0xC8), // peach fuzz like darker
         };

         PaintCanvasOverlay (sender, args, bitmap, colors);
      }

      private void PaintCanvasOverlay (object sender, SKPaintSurfaceEventArgs args, SKBitmap bitmap, SKColor [] colors) {
         var info = args.Info;
         var canvas = args.Surface.Canvas;
         canvas.Clear ();

         var rect = SKRect.Create (info.Width, info.Height);

         using (var paint = new SKPaint ()) {
            using (var paintHorizontalLayer = new SKPaint ()) {

               // With progress 1 the fade runs from black at the left edge to transparent at 70%
               // of the width; at 0.8 it ends at 56%.
               float [] gradientPositions = { 0, 0.7f * progress };
               SKColor [] gradientColors = { SKColors.Black, SKColors.Transparent };
               paint.Shader =
                   SKShader.CreateLinearGradient (new SKPoint (rect.Left, 0),
                                                  new SKPoint (rect.Right, 0),
                                                  gradientColors,
                                                  gradientPositions,
                                                  SKShaderTileMode.Clamp);
               canvas.DrawRect (rect, paint);

               // Fixed 0 to 600 pixel span, independent of canvas height; with null positions the
               // four colors are spaced evenly, and Clamp keeps the last color below 600.
               using var shaderColors = SKShader.CreateLinearGradient (
                  new SKPoint (100, 0),
                  new SKPoint (100, 600),
                  colors,
                  null,
                  SKShaderTileMode.Clamp);

               using SKPaint paintColors = new SKPaint {
                  Shader = shaderColors,
                  BlendMode = SKBlendMode.SrcOut,
               };
               // SrcOut keeps the colors only where the fade is transparent and drops the fade
               // itself, so the black left side becomes empty and the colors strengthen to the
               // right.
               canvas.DrawPaint (paintColors);

               paintHorizontalLayer.BlendMode = SKBlendMode.DstOver;
               // DstOver puts the stretched image behind what is drawn, so it shows through on the
               // left where the colors were cut away.
               canvas.DrawBitmap (bitmap, rect, paintHorizontalLayer);
            }
         }

      }

#region Open pages

      /// <summary>
      /// The call log opens only if the phone permission is granted; otherwise an alert is shown.
      /// </summary>
      private async void OpenCalls (object sender, EventArgs e) {
         var result = await PermissionUtils.CheckPermissions (Permission.Phone);
         if (result == PermissionStatus.Granted) {
            OpenNewPage (canvasView, new CallLogPage ());
         } else {
            await userDialogs.AlertAsync ("Не е разрешен достъпа до повикванията на устройството");
         }
      }

      private void OpenClients (object sender, EventArgs e) {
         OpenNewPage (canvasViewBottom, new ClientsPage ());
      }

      private void OpenErp (object sender, EventArgs e) {
         OpenNewPage (canvasViewErp, new ErpPage ());
      }

      private async void OpenNewPage (SKCanvasView canvasView, ContentPage nextPage) {
         if (isOpening) {
            return;
         }

         isOpening = true;

         var initialProgress = progress;

         // Five steps of 0.2 at about 20 ms each shrink the fade from 0.7 of the width toward the
         // left edge, redrawing the tapped canvas each step.
         for (int i = 0; i < 5; i++) {
            progress -= 0.2f;

            await Task.Delay (20);
            canvasView.InvalidateSurface ();
         }

         // progress and isOpening are restored only after the push finishes, so a tap during the
         // push is still ignored.
         await App.Navigation.PushAsync (nextPage);

         progress = initialProgress;
         isOpening = false;
      }

#endregion
   }
}
