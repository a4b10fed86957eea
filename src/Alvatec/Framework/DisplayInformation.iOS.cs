/*
 * Works out the physical diagonal of the iOS main screen in inches, from its pixel size and the
 * dpi values supplied through Xdpi and Ydpi. Callers set Xdpi and Ydpi first. Each read of
 * DisplaySize then recomputes the diagonal through UpdateDisplayInformation and stores it in
 * ScreenInches.
 */
using System;
using Foundation;
using UIKit;
using Microsoft.Xna.Framework;

namespace Alvatec.Framework
{
    public class DisplayInformation
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void InitDisplayInformation(float xRatio, float yRatio)
        {
            CustomMultiplier = xRatio;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void UpdateDisplayInformation()
        {
            // Bounds are measured in points, and multiplying by NativeScale gives pixels, e.g. 375
            // points at scale 2 give 750 pixels.
            double dx = UIScreen.MainScreen.Bounds.Width * UIScreen.MainScreen.NativeScale;
            double dy = UIScreen.MainScreen.Bounds.Height * UIScreen.MainScreen.NativeScale;
            // Applies Pythagoras to the two inch extents: 750x1334 pixels at 326 dpi give 2.30 and
            // 4.09 inches, so the diagonal is sqrt(5.29 + 16.73) ≈ 4.69. While a dpi value is
            // still 0, the double division yields infinity instead of throwing.
            ScreenInches = Math.Sqrt(Math.Pow(dx / xdpi, 2) + Math.Pow(dy / ydpi, 2));
        }

        public static double DisplaySize
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                UpdateDisplayInformation();
                return ScreenInches;
            }
        }

        private static int xdpi = 0;

        public static int Xdpi {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                xdpi = value;
            }
        }

        private static int ydpi = 0;
        public static int Ydpi {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                ydpi = value;
            }
        }

        public static double ScreenInches = 0;

        private static float customMultiplier = 0;
         private static float CustomMultiplier {
             [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
             set {
             }
         }
     }
 }
