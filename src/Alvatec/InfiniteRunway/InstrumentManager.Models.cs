/*
 * Builds the instrument registry by calling Register once per model, pairing a data name with that
 * model's lifecycle delegates. Each call passes Create, Destroy and Update, then a Render delegate
 * or null, then optional BeginUpdate and EndUpdate hooks and an optional width and height.
 * RegisterModels takes no input and returns nothing, so all it leaves behind is whatever Register
 * stores in the shared InstrumentManager state. The entries are grouped by family: the placeholder
 * first, then electrical and system models, then sized cockpit displays, and last the displays
 * registered with no size.
 */
namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The instrument models by the names that aircraft and airport data give them, with the size
    /// of each one's slot in the shared canvas. Systems that draw nothing get no slot (width 0).
    /// </summary>
    public static partial class InstrumentManager
    {
        /// <summary>
        /// The placeholder comes first: a destroyed instance falls back to description 0, whose
        /// BeginUpdate and EndUpdate still run, and the placeholder has none.
        /// </summary>
        private static void RegisterModels()
        {
            // Width and height are passed by name because the positions before them are left
            // unfilled: the null takes the Render position, and both hooks are omitted.
            Register("placeholder", InstrumentPlaceholder.Create, InstrumentPlaceholder.Destroy, InstrumentPlaceholder.Update, null, width: 64, height: 64);
            // The models from here to apu pass BeginUpdate and EndUpdate positionally, as the
            // sixth and seventh arguments, with no Render and no size. Under the width-0 rule,
            // they take no canvas slot.
            Register("battery", Battery.Create, Battery.Destroy, Battery.Update, null, Battery.BeginUpdate, Battery.EndUpdate);
            Register("alternator", Alternator.Create, Alternator.Destroy, Alternator.Update, null, Alternator.BeginUpdate, Alternator.EndUpdate);
            Register("electrical_bus", ElectricalBus.Create, ElectricalBus.Destroy, ElectricalBus.Update, null, ElectricalBus.BeginUpdate, ElectricalBus.EndUpdate);
            Register("electrical_breaker", ElectricalBreaker.Create, ElectricalBreaker.Destroy, ElectricalBreaker.Update, null, ElectricalBreaker.BeginUpdate, ElectricalBreaker.EndUpdate);
            Register("electrical_switch", ElectricalSwitch.Create, ElectricalSwitch.Destroy, ElectricalSwitch.Update, null, ElectricalSwitch.BeginUpdate, ElectricalSwitch.EndUpdate);
            Register("cooling_fans", CoolingFans.Create, CoolingFans.Destroy, CoolingFans.Update, null, CoolingFans.BeginUpdate, CoolingFans.EndUpdate);
            Register("apu", GenericAPU.Create, GenericAPU.Destroy, GenericAPU.Update, null, GenericAPU.BeginUpdate, GenericAPU.EndUpdate);
            // light_controller passes neither hook nor size, so it supplies only Create, Destroy
            // and Update, unlike the electrical models above it.
            Register("light_controller", LightController.Create, LightController.Destroy, LightController.Update, null);
            // From here the sized models pass width and height by name. A null Render still comes
            // with a slot, as with a320_backup_attitude at 256 by 256, so whether a model has a
            // slot does not depend on whether it supplies Render.
            Register("a320_backup_attitude", A320BackupAtittude.Create, A320BackupAtittude.Destroy, A320BackupAtittude.Update, null, width: 256, height: 256);
            Register("a320_dcdu", A320DCDU.Create, A320DCDU.Destroy, A320DCDU.Update, A320DCDU.Render, width: 320, height: 192);
            Register("a350_maintenance_panel", A350MaintenancePanel.Create, A350MaintenancePanel.Destroy, A350MaintenancePanel.Update, null, width: 256, height: 256);
            // a350_pfd has the largest slot in the list: 1536 × 1024 = 1,572,864 pixels. That is
            // about 2.7 times a 768 × 768 display such as boeing_pfd (589,824 pixels).
            Register("a350_pfd", A350PFD.Create, A350PFD.Destroy, A350PFD.Update, A350PFD.Render, width: 1536, height: 1024);
            Register("a350_ois", A350OIS.Create, A350OIS.Destroy, A350OIS.Update, A350OIS.Render, width: 256, height: 192);
            Register("a350_rmp", A350RMP.Create, A350RMP.Destroy, A350RMP.Update, A350RMP.Render, width: 256, height: 160);
            // Slots follow no single shape: bendix_kap140 is 320 by 72, a strip more than four
            // times as wide as it is tall.
            Register("bendix_kap140", Bendix_KAP140.Create, Bendix_KAP140.Destroy, Bendix_KAP140.Update, null, width: 320, height: 72);
            Register("bendix_kt76c", Bendix_KT76C.Create, Bendix_KT76C.Destroy, Bendix_KT76C.Update, null, width: 304, height: 52);
            Register("bendix_kx155a", Bendix_KX155A.Create, Bendix_KX155A.Destroy, Bendix_KX155A.Update, null, width: 512, height: 64);
            Register("boeing_737_autopilot_display", Boeing737AutopilotDisplay.Create, Boeing737AutopilotDisplay.Destroy, Boeing737AutopilotDisplay.Update, null, width: 96, height: 40);
            Register("boeing_737_clock", Boeing737Clock.Create, Boeing737Clock.Destroy, Boeing737Clock.Update, null, width: 256, height: 256);
            Register("boeing_737_electrical_panel", Boeing737ElectricalPanel.Create, Boeing737ElectricalPanel.Destroy, Boeing737ElectricalPanel.Update, null, width: 176, height: 88);
            Register("boeing_737_nav_radio_display", Boeing737NavRadioDisplay.Create, Boeing737NavRadioDisplay.Destroy, Boeing737NavRadioDisplay.Update, null, width: 160, height: 32);
            Register("boeing_737_transponder_display", Boeing737TransponderDisplay.Create, Boeing737TransponderDisplay.Destroy, Boeing737TransponderDisplay.Update, null, width: 96, height: 40);
            // boeing_757_ac_temperature_display has the smallest slot here, 48 × 32 = 1,536
            // pixels, the same as boeing_button_light.
            Register("boeing_757_ac_temperature_display", Boeing757ACTemperatureDisplay.Create, Boeing757ACTemperatureDisplay.Destroy, Boeing757ACTemperatureDisplay.Update, null, width: 48, height: 32);
            Register("boeing_757_annunciator", Boeing757Annunciator.Create, Boeing757Annunciator.Destroy, Boeing757Annunciator.Update, null, width: 64, height: 40);
            Register("boeing_757_autopilot_display", Boeing757AutopilotDisplay.Create, Boeing757AutopilotDisplay.Destroy, Boeing757AutopilotDisplay.Update, null, width: 96, height: 32);
            Register("boeing_757_blank_annunciator", Boeing757BlankAnnunciator.Create, Boeing757BlankAnnunciator.Destroy, Boeing757BlankAnnunciator.Update, null, width: 64, height: 40);
            Register("boeing_757_clock", Boeing757Clock.Create, Boeing757Clock.Destroy, Boeing757Clock.Update, null, width: 96, height: 40);
            Register("boeing_757_landing_gear_panel", Boeing757LandingGearPanel.Create, Boeing757LandingGearPanel.Destroy, Boeing757LandingGearPanel.Update, null, width: 280, height: 128);
            Register("boeing_777_autopilot_display", Boeing777AutopilotDisplay.Create, Boeing777AutopilotDisplay.Destroy, Boeing777AutopilotDisplay.Update, null, width: 128, height: 48);
            Register("boeing_button_light", BoeingButtonLight.Create, BoeingButtonLight.Destroy, BoeingButtonLight.Update, null, width: 48, height: 32);
            Register("boeing_com_radio_display", BoeingComRadioDisplay.Create, BoeingComRadioDisplay.Destroy, BoeingComRadioDisplay.Update, BoeingComRadioDisplay.Render, width: 96, height: 32);
            // boeing_757_eicas and boeing_eicas are separate names bound to separate types, even
            // though both get a 768 by 768 slot. Data must use the exact string of the one it
            // wants.
            Register("boeing_757_eicas", Boeing757EICAS.Create, Boeing757EICAS.Destroy, Boeing757EICAS.Update, Boeing757EICAS.Render, width: 768, height: 768);
            Register("boeing_efb", BoeingEFB.Create, BoeingEFB.Destroy, BoeingEFB.Update, null, width: 256, height: 320);
            Register("boeing_eicas", BoeingEICAS.Create, BoeingEICAS.Destroy, BoeingEICAS.Update, BoeingEICAS.Render, width: 768, height: 768);
            Register("boeing_engine_standby_indicator", BoeingEngineStandbyIndicator.Create, BoeingEngineStandbyIndicator.Destroy, BoeingEngineStandbyIndicator.Update, null, width: 280, height: 224);
            Register("boeing_fms", BoeingFMS.Create, BoeingFMS.Destroy, BoeingFMS.Update, BoeingFMS.Render, width: 320, height: 232);
            Register("boeing_fuel_status_display", BoeingFuelStatusDisplay.Create, BoeingFuelStatusDisplay.Destroy, BoeingFuelStatusDisplay.Update, null, width: 128, height: 112);
            Register("boeing_irs_display", BoeingIRSDisplay.Create, BoeingIRSDisplay.Destroy, BoeingIRSDisplay.Update, null, width: 192, height: 32);
            Register("boeing_landing_altitude_display", BoeingLandingAltitudeDisplay.Create, BoeingLandingAltitudeDisplay.Destroy, BoeingLandingAltitudeDisplay.Update, null, width: 96, height: 32);
            Register("boeing_pfd", BoeingPFD.Create, BoeingPFD.Destroy, BoeingPFD.Update, BoeingPFD.Render, width: 768, height: 768);
            // The vertical PFD keeps the 768 width of boeing_pfd but is 1064 tall, 296 rows more.
            // That gives 768 × 1064 = 817,152 pixels.
            Register("boeing_pfd_vertical", BoeingPFD_Vertical.Create, BoeingPFD_Vertical.Destroy, BoeingPFD_Vertical.Update, BoeingPFD_Vertical.Render, width: 768, height: 1064);
            Register("boeing_standby", BoeingStandby.Create, BoeingStandby.Destroy, BoeingStandby.Update, BoeingStandby.Render, width: 472, height: 480);
            Register("boeing_transponder_display", BoeingTransponderDisplay.Create, BoeingTransponderDisplay.Destroy, BoeingTransponderDisplay.Update, null, width: 160, height: 72);
            Register("boeing_trim_display", BoeingTrimDisplay.Create, BoeingTrimDisplay.Destroy, BoeingTrimDisplay.Update, BoeingTrimDisplay.Render, width: 256, height: 232);
            Register("cessna_172_ap_indicator_panel", Cessna172APIndicatorPanel.Create, Cessna172APIndicatorPanel.Destroy, Cessna172APIndicatorPanel.Update, null, width: 256, height: 32);
            Register("cessna_172_annunciator_panel", Cessna172AnnunciatorPanel.Create, Cessna172AnnunciatorPanel.Destroy, Cessna172AnnunciatorPanel.Update, null, width: 256, height: 48);
            Register("cgr30p", CGR30P.Create, CGR30P.Destroy, CGR30P.Update, null, width: 320, height: 240);
            Register("davtron_m803", DavtronM803.Create, DavtronM803.Destroy, DavtronM803.Update, null, width: 160, height: 80);
            // The two G3000 models register without Render or size, like light_controller.
            Register("g3000_mfd", G3000MFD.Create, G3000MFD.Destroy, G3000MFD.Update, null);
            Register("g3000_touch_control", G3000TouchControl.Create, G3000TouchControl.Destroy, G3000TouchControl.Update, null);
            Register("garmin_796", Garmin796.Create, Garmin796.Destroy, Garmin796.Update, Garmin796.Render, width: 480, height: 272);
            // Render is followed by a positional null for BeginUpdate and then EndUpdate, so only
            // the end hook is set. No width or height is passed, so the size is left to Register's
            // defaults.
            Register("garmin_g1000_nxi", GarminG1000Nxi.Create, GarminG1000Nxi.Destroy, GarminG1000Nxi.Update, GarminG1000Nxi.Render, null, GarminG1000Nxi.EndUpdate);
            Register("garmin_g3x_touch", GarminG3xTouch.Create, GarminG3xTouch.Destroy, GarminG3xTouch.Update, GarminG3xTouch.Render, width: 1280, height: 768);
            Register("garmin_g5", GarminG5.Create, GarminG5.Destroy, GarminG5.Update, GarminG5.Render, width: 320, height: 240);
            // GNX375 mixes the forms. It passes null Render and null BeginUpdate positionally,
            // then EndUpdate as the seventh argument, then a named size of 640 by 168. It gets a
            // slot and an end hook, but no Render.
            Register("garmin_gnx375", GarminGNX375.Create, GarminGNX375.Destroy, GarminGNX375.Update, null, null, GarminGNX375.EndUpdate, width: 640, height: 168);
            Register("infotainment_display", InfotainmentDisplay.Create, InfotainmentDisplay.Destroy, InfotainmentDisplay.Update, null, width: 400, height: 240);
            Register("mid_continent_md302", MidContinent_MD302.Create, MidContinent_MD302.Destroy, MidContinent_MD302.Update, null, width: 320, height: 240);
            Register("stand_guidance_safedock_t1", SafedockT1.Create, SafedockT1.Destroy, SafedockT1.Update, null, width: 200, height: 200);
            // The two Trig units share a 128 by 48 slot but are distinct names and types.
            Register("trig_tt21", TrigTT21Transponder.Create, TrigTT21Transponder.Destroy, TrigTT21Transponder.Update, null, width: 128, height: 48);
            Register("trig_ty91", TrigTY91Com.Create, TrigTY91Com.Destroy, TrigTY91Com.Update, null, width: 128, height: 48);
            // The entries from here to the end pass a Render delegate but no width or height;
            // a350_hud is the exception and passes a null Render. They take whatever defaults
            // Register gives the size parameters, which the class rule describes as width 0.
            Register("a320_altimeter_setting", A320AltimeterSetting.Create, A320AltimeterSetting.Destroy, A320AltimeterSetting.Update, null);
            Register("a320_com", A320COM.Create, A320COM.Destroy, A320COM.Update, A320COM.Render);
            Register("a320_pfd", A320PFD.Create, A320PFD.Destroy, A320PFD.Update, A320PFD.Render);
            Register("a320_timer", A320Timer.Create, A320Timer.Destroy, A320Timer.Update, A320Timer.Render);
            Register("a350_acp", A350ACP.Create, A350ACP.Destroy, A350ACP.Update, A350ACP.Render);
            Register("a350_backup_attitude", A350BackupAttitude.Create, A350BackupAttitude.Destroy, A350BackupAttitude.Update, A350BackupAttitude.Render);
            Register("a350_efis_cp", A350EFISCP.Create, A350EFISCP.Destroy, A350EFISCP.Update, A350EFISCP.Render);
            Register("a350_ecam", A350Ecam.Create, A350Ecam.Destroy, A350Ecam.Update, A350Ecam.Render);
            Register("a350_hud", A350Hud.Create, A350Hud.Destroy, A350Hud.Update, null);
            // a350_mfd is the last registration. A new model can be added after it without moving
            // the placeholder from first place.
            Register("a350_mfd", A350MFD.Create, A350MFD.Destroy, A350MFD.Update, A350MFD.Render);
        }
    }
}
