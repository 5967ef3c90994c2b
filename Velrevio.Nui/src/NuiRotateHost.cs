/*
 * Plays a 3D flip from one element to another inside a Canvas that sits in the window's adorner
 * layer. GetOrCreateInstance finds the host by its registered name or builds one, wraps it in an
 * ElementAdorner over the window content and registers the name so later lookups find it.
 * BeginTransition snapshots the source and target into bitmaps padded by pad on every side. It
 * maps them onto two back-to-back quads in a Viewport3D that share one rotation, then turns that
 * rotation from 0 to 180 degrees. Meanwhile it resizes the viewport to the target and moves it
 * from the source's position toward the target's. When the turn ends it calls onComplete, clears
 * the animations and removes the viewport.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using MatrixTransform = System.Windows.Media.MatrixTransform;
using Transform = System.Windows.Media.Transform;

#pragma warning disable 1591

namespace Velrevio.Nui
{

    public class NuiRotateHost : Canvas
    {
        /// <summary>
        /// Name under which the host lives in the window's name scope; OnInitialized assigns it and
        /// GetInstance looks it up by it.
        /// </summary>
        private const string HostName = "NuiRotateHost";
        private Window ownerWindow;

        public static NuiRotateHost GetInstance(Window window)
        {
            var host = window.FindName(HostName) as NuiRotateHost;

            return host;
        }

        /// <summary>
        /// Returns null when the window content is not a UIElement or has no adorner layer above
        /// it, so callers must handle a missing host.
        /// </summary>
        public static NuiRotateHost GetOrCreateInstance(Window window)
        {
            var host = GetInstance(window);
            // A host that is still registered but for which WindowUtilities.GetWindow returns null
            // is treated as stale: its name is unregistered and a new host is built in its place.
            if (host != null && WindowUtilities.GetWindow(host) == null)
            {
                window.UnregisterName(host.Name);
                host = null;
            }

            if (host != null)
            {
                return host;
            }

            if (!(window.Content is UIElement content)) 
                return null;
            
            var layer = AdornerLayer.GetAdornerLayer(content);
            
            if (layer == null)
                return null;
            
            host = new NuiRotateHost(window);
            // Hosting the canvas in an adorner over the content makes the transition draw above
            // everything in the window.
            layer.Add(new ElementAdorner(content, host));
            
            // Forces a layout pass so the new host is in the tree and has had its Name assigned by
            // OnInitialized before that name is registered below.
            window.UpdateLayout();

            window.RegisterName(host.Name, host);

            return host;
        }

        /// <summary>
        /// Pixel margin added on every side of each snapshot; BitmapFromElement renders into a
        /// bitmap enlarged by 2 * pad, and the quad factors below grow the mesh to match.
        /// </summary>
        int pad = 20;

        NuiRotateHost(Window window)
        {
            this.ownerWindow = window;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Name = HostName;
        }

        /// <summary>
        /// Both elements must share a visual tree with this host, or TransformToVisual throws. The
        /// source's DesiredSize sets the starting viewport size, and the target's ActualWidth and
        /// ActualHeight set the end size.
        /// </summary>
        public void BeginTransition(FrameworkElement source, FrameworkElement target, Duration duration, Action onComplete)
        {
            // data which is needed by the animation
            var sourceTransform = source.TransformToVisual(this);
            var targetTransform = target.TransformToVisual(this);
            
            // image of the sourceTransform element
            var image = new Image
                {
                    Source = BitmapFromElement(source),
                    Stretch = Stretch.None
                };


            var viewport = new Viewport3D();
            viewport.IsHitTestVisible = false;
            viewport.ClipToBounds = false;
            // A 30 degree camera placed by CreateCamera so that one model unit spans the viewport
            // width.
            viewport.Camera = CreateCamera(source, 30);
            viewport.Width = source.DesiredSize.Width;
            viewport.Height = source.DesiredSize.Height;

            var group = new Model3DGroup();
            // Grey ambient light plus a directional light shining along -Z, into the scene and
            // toward the quads' camera-facing sides; the group never changes, so it is frozen.
            group.Children.Add(new AmbientLight(Color.FromRgb(0xbb, 0xbb, 0xbb)));
            group.Children.Add(new DirectionalLight(Color.FromRgb(0x44, 0x44, 0x44), new Vector3D(0, 0, -1)));
            group.Freeze();
            viewport.Children.Add(new ModelVisual3D { Content = group });



            // 3d rotation animation
            var factor1 = (source.DesiredSize.Width + 2 * pad) / source.DesiredSize.Width;
            // Both factors are divided by width, so the quad is one unit per element width plus
            // padding. For example, width 100, height 50 and pad 20 give factor1 = 140/100 = 1.4
            // and factor2 = 90/100 = 0.9. The unpadded part of the texture then spans exactly one
            // unit, the full viewport width.
            var factor2 = (source.DesiredSize.Height + 2 * pad) / source.DesiredSize.Width;
            // The camera's up vector is -Y, which makes screen-right the -X direction. Vertex 0 at
            // negative X and negative Y is therefore the top-right corner, and it takes texture
            // point (1,0), so the snapshot appears unmirrored.
            var leftViewportModel = new GeometryModel3D
                {
                    Geometry = new MeshGeometry3D
                        {
                            TriangleIndices = new Int32Collection(new[] { 0, 1, 2, 2, 3, 0 }),
                            TextureCoordinates = new PointCollection(new[] {
                                                    new System.Windows.Point(1, 0),
                                                    new System.Windows.Point(0, 0),
                                                    new System.Windows.Point(0, 1),
                                                    new System.Windows.Point(1, 1)
                                                }),
                            Positions = new Point3DCollection(new[] {
                                                    new Point3D(-0.5 * factor1, -0.5 * factor2, 0),
                                                    new Point3D( 0.5 * factor1, -0.5 * factor2, 0),
                                                    new Point3D( 0.5 * factor1,  0.5 * factor2, 0),
                                                    new Point3D(-0.5 * factor1,  0.5 * factor2, 0)
                                                })
                        }
                };
            
            // Clears the element's render transform while it is snapshotted, so the bitmap shows
            // it untransformed, then restores it.
            var transform1 = source.RenderTransform;
            source.RenderTransform = null;
            
            leftViewportModel.Material = new DiffuseMaterial { Brush = new ImageBrush(BitmapFromElement(source)) };
            
            source.RenderTransform = transform1;

            // One rotation about the Y axis is shared by both quads, so animating its angle turns
            // them together.
            var rotate = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0));
            
            leftViewportModel.Transform = rotate;



            // 3d rotation animation
            var factor3 = (target.DesiredSize.Width + 2 * pad) / target.DesiredSize.Width;
            var factor4 = (target.DesiredSize.Height + 2 * pad) / target.DesiredSize.Width;
            // The X coordinates are mirrored against the left quad, which reverses the triangle
            // winding. This quad faces away from the camera at angle 0 and toward it at 180, when
            // its texture reads unmirrored.
            var rightViewportModel = new GeometryModel3D
            {
                Geometry = new MeshGeometry3D
                {
                    TriangleIndices = new Int32Collection(new[] { 0, 1, 2, 2, 3, 0 }),
                    TextureCoordinates = new PointCollection(new[] {
                                                    new System.Windows.Point(1, 0),
                                                    new System.Windows.Point(0, 0),
                                                    new System.Windows.Point(0, 1),
                                                    new System.Windows.Point(1, 1)
                                                }),
                    Positions = new Point3DCollection(new[] {
                                                    new Point3D( 0.5 * factor3, -0.5 * factor4, 0),
                                                    new Point3D(-0.5 * factor3, -0.5 * factor4, 0),
                                                    new Point3D(-0.5 * factor3,  0.5 * factor4, 0),
                                                    new Point3D( 0.5 * factor3,  0.5 * factor4, 0)
                                                })
                }
            };
            var transform2 = target.RenderTransform;
            target.RenderTransform = null;
            
            rightViewportModel.Material = new DiffuseMaterial { Brush = new ImageBrush(BitmapFromElement(target)) };
            
            target.RenderTransform = transform2;

            rightViewportModel.Transform = rotate;


            
            // add more elements to the viewport
            viewport.Children.Add(new ModelVisual3D { Content = leftViewportModel });
            viewport.Children.Add(new ModelVisual3D { Content = rightViewportModel });



            // matrix transform between source and target elements

            MatrixAnimation matrixAnimation = null;
            MatrixTransform viewportMatrixTransform = null;

            // The viewport is positioned and moved only when the source-to-host transform is a
            // MatrixTransform; otherwise it stays at the canvas origin with no render transform.
            if (sourceTransform is MatrixTransform)
            { 
                
                // initial transform as input for the animation
                var initialTransform = ((MatrixTransform)sourceTransform).Matrix;
                viewportMatrixTransform = new MatrixTransform(initialTransform);
                
                // target transform as input for the animation
                var targetMatrix = targetTransform is Transform ? ((Transform)targetTransform).Value : initialTransform;
                viewport.RenderTransform = viewportMatrixTransform;
                matrixAnimation = new MatrixAnimation(targetMatrix, duration);

            }
            
            Children.Add(viewport);

            // Animates from the current angle, 0, to 180. Its Completed handler runs onComplete
            // first, then removes the angle and size animations so those properties fall back to
            // their base values, and finally takes the viewport off the canvas.
            var da = new DoubleAnimation(180, duration);
            da.Completed += (sender, e) =>
                {
                    if (onComplete != null) onComplete();

                    rotate.Rotation.BeginAnimation(AxisAngleRotation3D.AngleProperty, null);
                    viewport.BeginAnimation(WidthProperty, null);
                    viewport.BeginAnimation(HeightProperty, null);
                    
                    Children.Remove(viewport);
                };
            
            
            rotate.Rotation.BeginAnimation(AxisAngleRotation3D.AngleProperty, da);
            // Width and height animate from the source's desired size to the target's actual size
            // over the same duration as the turn.
            viewport.BeginAnimation(WidthProperty, new DoubleAnimation(target.ActualWidth, duration));
            viewport.BeginAnimation(HeightProperty, new DoubleAnimation(target.ActualHeight, duration));

            if (viewportMatrixTransform != null)
                viewportMatrixTransform.BeginAnimation(MatrixTransform.MatrixProperty, matrixAnimation);
        }

        protected virtual Camera CreateCamera(UIElement uiElement, double fieldOfView)
        {
            Size s = uiElement.RenderSize;
            // For a 30 degree field of view, tan(15°) ≈ 0.268, which puts the camera at z ≈ 1.866.
            // At that distance the horizontal view at z = 0 spans exactly one unit. The up vector
            // (0,-1,0) makes +Y point down, as in screen coordinates. The method is virtual, so
            // subclasses can supply another camera.
            return new PerspectiveCamera(new Point3D(0, 0, 0.5 / Math.Tan(fieldOfView / 2 * Math.PI / 180)), new Vector3D(0, 0, -1), new Vector3D(0, -1, 0), fieldOfView);
        }
        
        /// <summary>
        /// Renders the element into a frozen 96 DPI Pbgra32 bitmap padded by pad on every side. It
        /// re-arranges the element at an offset for the render, then arranges it back at the
        /// origin. For example, a desired size of 100x50 gives a 140x90 bitmap with the element
        /// drawn from (20,20) to (120,70).
        /// </summary>
        public RenderTargetBitmap BitmapFromElement(FrameworkElement source)
        {
            source.UpdateLayout();

            var w = source.DesiredSize.Width;
            var h = source.DesiredSize.Height;
            Point originOffset = new Point(0, 0);
            
            var parent = VisualTreeHelper.GetParent(source) as UIElement;

            
            // A width or height that is NaN, infinite or zero falls back to 340 or 240, so the
            // bitmap always has a usable size.
            if (double.IsNaN(w) || double.IsInfinity(w) || w == 0)
                w = 340;
            
            if (double.IsNaN(h) || double.IsInfinity(h) || h == 0)
                h = 240;

            // Arranging at (pad, pad) shifts the rendered content inside the padded bitmap.
            source.Arrange(new Rect(pad, pad, w, h));



            var rtb = new RenderTargetBitmap((int)w + pad*2, (int)h + pad*2, 96, 96, PixelFormats.Pbgra32);
            rtb.Render(source);
            
            rtb.Freeze();
            
            // Restores the arrangement at the origin with the same size once rendering is done.
            source.Arrange(new Rect(originOffset.X, originOffset.Y, w, h));
            
            return rtb;
        }
    }
    
}
