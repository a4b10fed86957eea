using System;
using Alvatec.InfiniteRunway.Rendering;
using Alvatec.Physics;
using Microsoft.Xna.Framework;
using Alvatec.InfiniteRunway.Simulator;
using Microsoft.Xna.Framework.Graphics;
#if IPHONE
using NativeAircraftSystems = Alvatec.InfiniteRunway.iOS.Core.AircraftSystems;
using NativeUserAircraft = Alvatec.InfiniteRunway.iOS.Core.UserAircraft;
using NativeGenericAircraftSystems = Alvatec.InfiniteRunway.iOS.Core.GenericAircraftSystems;
using NativeLight = Alvatec.InfiniteRunway.iOS.Core.Light;
using NativeLightType = Alvatec.InfiniteRunway.iOS.Core.LightType;
using NativeLightVariant = Alvatec.InfiniteRunway.iOS.Core.LightVariant;
#else
using NativeAircraftSystems = Alvatec.RenleLix.Native.Core.AircraftSystems;
using NativeUserAircraft = Alvatec.RenleLix.Native.Core.UserAircraft;
using NativeGenericAircraftSystems = Alvatec.RenleLix.Native.Core.GenericAircraftSystems;
using NativeLight = Alvatec.RenleLix.Native.Core.Light;
using NativeLightType = Alvatec.RenleLix.Native.Core.LightType;
using NativeLightVariant = Alvatec.RenleLix.Native.Core.LightVariant;
#endif

namespace Alvatec.InfiniteRunway.Core
{
    public partial class GenericLightSystem : ElectricalPoweredSubSystem
    {
        private LightType lightType = LightType.None;

        public LightType LightType
        {
            set
            {
                lightType = value;
            }
        }

        public override void Update(float dt)
        {
            ElectricalBus.Stats stat;

            if (ElectricalBus.MainBus.TryGetStats(out stat))
            {
                bool isOn = stat.Voltage >= VoltageLimit;

                AircraftSystems.AircraftVar(delegate
                {
                    RigNode rigNode;
                    string mesh;
                    LightProperties lightProperties;
                    foreach (Light item in configuration.LightProperties[lightType])
                    {
                        rigNode = item.RigNode;
                        lightProperties = item.LightProperties;
                        if (isOn)
                        {
                            foreach (NativeLight oldLight in lightProperties.NativeLights)
                                NativeUserAircraft.Instance.DeleteLight(oldLight);
                            lightProperties.NativeLights.Clear();
                        }
                        foreach (LightAsset asset in lightProperties.Assets)
                            {
                            if (isOn)
                            {
                                Vector3 position = (Vector3)rigNode.Position * 0.01f;
                                Matrix rotation = Matrix.CreateRotationX(((float)rigNode.Rotation.X) * (float)Math.PI / 180f) * Matrix.CreateRotationZ(((float)(-(float)rigNode.Rotation.Y)) * (float)Math.PI / 180f) * Matrix.CreateRotationY(((float)(-(float)rigNode.Rotation.Z)) * (float)Math.PI / 180);
                                NativeLight light = NativeUserAircraft.Instance.AddLight((NativeLightVariant)asset.Variant, position, rotation, lightType.ToNativeLightType());
                                mesh = null;
                                switch (lightType)
                                {
                                    case LightType.Nav:
                                    case LightType.Strobe:
                                    case LightType.Beacon:
                                        light.IntensityHint = 0.0002375f;
                                        break;
                                    case LightType.RunwayTurnoff:
                                    case LightType.Taxi:
                                    case LightType.Wing:
                                    case LightType.Landing:
                                        mesh = lightProperties.LampMesh;
                                        light.shadowExclusionRegion = new Region_(new Vector3_(-50, -50, -50), new Vector3_(50, 50, 50));
                                        if (lightProperties.SecondaryAssets.Length != 0)
                                        {
                                            foreach (LightAsset asset2 in lightProperties.SecondaryAssets)
                                                {
                                                position = (Vector3)(rigNode.Position * 0.01f);
                                                rotation = Matrix.CreateRotationX(((float)rigNode.Rotation.X) * (float)Math.PI / 180f) * Matrix.CreateRotationZ(((float)(-(float)rigNode.Rotation.Y)) * (float)Math.PI / 180f) * Matrix.CreateRotationY(((float)(-(float)rigNode.Rotation.Z)) * (float)Math.PI / 180);
                                                NativeLight light2 = NativeUserAircraft.Instance.AddLight((NativeLightVariant)asset2.Variant, position, rotation, lightType.ToNativeLightType());
                                                light2.IntensityHint = 1f;
                                                light2.LampMesh = lightProperties.LampMesh;
                                                light2.Enabled = isOn;
                                                item.LightProperties.NativeLights.Add(light2);
                                            }
                                        }
                                        break;
                                }
                                light.IntensityHint = 1f;
                                if (mesh != null)
                                {
                                    light.LampMesh = mesh;
                                }
                                light.Enabled = isOn;
                                NativeLight native = light;
                                item.LightProperties.NativeLights.Add(native);

                                if (lightType == LightType.Landing)
                                {
                                    var vectors = AircraftPartsResolver.GetVectors(item.Name);
                                    Alvatec.Framework.Vars.Vector3 globalV;
                                    if (vectors.HasValue)
                                        globalV = vectors.Value.Global;
                                    else
                                        globalV = new Vector3D(0, -3, 1.75);

                                    var vector3D = CalculateLightVector(globalV) * 0.0174532924;

                                    var dx = 1.57079637 * -Math.Sign(vector3D.X) + vector3D.Z;
                                    var dy = 1.57079637 * -Math.Sign(vector3D.Y) + vector3D.Z;
                                    var dz = 1.57079637 * -Math.Sign(vector3D.Z) + vector3D.X;
                                    var position2 = rigNode.Position * 0.01f;

                                    Matrix rotation2 = Matrix.CreateRotationX((float)(dy)) * Matrix.CreateRotationZ((float)(-dx)) * Matrix.CreateRotationY((float)(-dz));
                                    var intensity = (LightIntensity)AircraftVariables.Get(AircraftVariables.Variable.SIM_LIGHT_LANDING_INTENSITY);
                                    SimLogger.Log("{0} has {1}", item.Name, globalV);

                                    NativeLight spotLight = NativeLight.Create(NativeUserAircraft.Instance, NativeLightType.Spot, position2, rotation2);

                                    switch (intensity)
                                    {
                                        case LightIntensity.Low:
                                            spotLight.LightVariant = NativeLightVariant.TaxiLargeWhite;
                                            spotLight.IntensityHint = 0.5f;
                                            break;
                                        default:
                                            spotLight.LightVariant = NativeLightVariant.LandingLargeWhite;
                                            spotLight.IntensityHint = 100f;
                                            break;
                                    }
                                    SimLogger.Log("[Fix014] Casting Landing light variant = {0} ", spotLight.LightVariant);
                                    spotLight.FalloffExponent = 1;
                                    spotLight.shadowExclusionRegion = new Region_(new Vector3_(-50, -50, -50), new Vector3_(50, 50, 50));
                                    spotLight.ConeAngle = 32 * 2;
                                    spotLight.EdgeFraction = 0;
                                    if (BugFixes.EnableBugFixes)
                                        spotLight.Enabled = (IsOn && isOn) && NativeUserAircraft.Instance.IsLandingLightsOn;
                                    else
                                        spotLight.Enabled = this.IsOn && isOn  && NativeUserAircraft.Instance.IsLandingLightsOn;
                                    spotLight.Enabled = spotLight.Enabled & this.PartsActive.Get();

                                    item.LightProperties.NativeLights.Add(spotLight);
                                   
                                }
                            }
                            else
                            {
                                foreach (NativeLight nativeLight in item.LightProperties.NativeLights)
                                    {
                                    NativeUserAircraft.Instance.DeleteLight(nativeLight);
                                }
                                item.LightProperties.NativeLights.Clear();
                            }
                        }
                    }
                });
            }          
        }
    }
}
