namespace Pelsaza.Organizer.ViewModels.FloorPlan.Scale
{
    using System;
    using SkiaSharp;

    /// <summary>
    /// Manages the manipulation of a single point via touch events or some other means
    /// </summary>
    public class TouchManipulationManager
    {
        /// <summary>
        /// Gets or sets the transform mode for the manager
        /// </summary>
        public TouchManipulationMode Mode { get; set; }

        /// <summary>
        /// Called when there is a single finger on the screen (either one finger manipulation or the mouse button is pressed) and calculates a manipulation matrix
        /// </summary>
        /// <param name="prevPoint">The previous location of the manipulation</param>
        /// <param name="newPoint">The new location of the manipulation</param>
        /// <param name="pivotPoint">The fixed point used for rotation (single-finger RotateZ) or isotropic scaling (single-finger Scale)</param>
        /// <returns>The manipulation matrix</returns>
        public SKMatrix OneFingerManipulate(SKPoint prevPoint, SKPoint newPoint, SKPoint pivotPoint)
        {
            // None leaves the view unchanged whatever the finger does.
            if (this.Mode == TouchManipulationMode.None)
            {
                return SKMatrix.MakeIdentity();
            }

            var matrix = SKMatrix.MakeIdentity();

            var v1 = newPoint - prevPoint;

            if (this.Mode == TouchManipulationMode.ScaleDualRotate)
            {
                var originalVector = prevPoint - pivotPoint;
                var newVector = newPoint - pivotPoint;
                // Rotation only beyond 25 units from the pivot, since near it tiny moves give
                // large, jittery angles.
                if (this.Magnitude(newVector) > 25 && this.Magnitude(originalVector) > 25)
                {
                    var originalAngle = (float)Math.Atan2(originalVector.Y, originalVector.X);
                    matrix = SKMatrix.MakeRotation((float)Math.Atan2(newVector.Y, newVector.X) - originalAngle, pivotPoint.X, pivotPoint.Y);
                    // Scale is original over new length, so originalVector gets the old length
                    // along the new direction and v1 keeps only the radial part of the move.
                    float scale = this.Magnitude(originalVector) / this.Magnitude(newVector);
                    originalVector.X = scale * newVector.X;
                    originalVector.Y = scale * newVector.Y;
                    v1 = newVector - originalVector;
                }
            }

            SKMatrix.PostConcat(ref matrix, SKMatrix.MakeTranslation(v1.X, v1.Y));

            return matrix;
        }

        /// <summary>
        /// Called when there are two fingers on the screen and calculates a manipulation matrix
        /// </summary>
        /// <param name="prevPoint">The previous location of the moving finger</param>
        /// <param name="newPoint">The new location of the moving finger</param>
        /// <param name="pivotPoint">The location of the fixed finger</param>
        /// <returns>The manipulation matrix</returns>
        public SKMatrix TwoFingerManipulate(SKPoint prevPoint, SKPoint newPoint, SKPoint pivotPoint)
        {
            var matrix = SKMatrix.MakeIdentity();

            var v1 = prevPoint - pivotPoint;
            var v2 = newPoint - pivotPoint;

            if (this.Mode == TouchManipulationMode.ScaleRotate || this.Mode == TouchManipulationMode.ScaleDualRotate)
            {
                float prevAngle = (float)Math.Atan2(v1.Y, v1.X);
                matrix = SKMatrix.MakeRotation((float)Math.Atan2(v2.Y, v2.X) - prevAngle, pivotPoint.X, pivotPoint.Y);
                // v1 is rescaled onto v2's direction with its old length, so the later scale is a
                // pure length ratio after rotation.
                float scale = this.Magnitude(v1) / this.Magnitude(v2);
                v1.X = scale * v2.X;
                v1.Y = scale * v2.Y;
            }

            // perform scaling
            var scaleX = 1.0f;
            var scaleY = 1.0f;
            if (this.Mode == TouchManipulationMode.AnisotropicScale)
            {
                // A zero component on the previous vector gives infinity or NaN here; the check
                // below then drops the scale step.
                scaleX = v2.X / v1.X;
                scaleY = v2.Y / v1.Y;
            }
            else if (this.Mode == TouchManipulationMode.IsotropicScale || this.Mode == TouchManipulationMode.ScaleRotate || this.Mode == TouchManipulationMode.ScaleDualRotate)
            {
                // Ratio of finger distances from the pivot, e.g. 100 to 150 gives 1.5.
                scaleX = scaleY = this.Magnitude(v2) / this.Magnitude(v1);
            }

            // A zero-length vector or coincident fingers give NaN or infinity; then only the
            // rotation (or identity) is returned.
            if (!float.IsNaN(scaleX) && !float.IsInfinity(scaleX) && !float.IsNaN(scaleY) && !float.IsInfinity(scaleY))
            {
                SKMatrix.PostConcat(ref matrix, SKMatrix.MakeScale(scaleX, scaleY, pivotPoint.X, pivotPoint.Y));
            }

            return matrix;
        }

        private float Magnitude(SKPoint point)
        {
            return (float)Math.Sqrt(Math.Pow(point.X, 2) + Math.Pow(point.Y, 2));
        }
    }
}
