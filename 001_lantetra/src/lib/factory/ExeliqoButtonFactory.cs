/*
 * Maps a configuration symbol string to a new button control, with one class per symbol. It keeps
 * no state, so each call returns a fresh instance.
 */
using lantetra.uc.button;

namespace lantetra.lib.factory
{
  class ExeliqoButtonFactory
  {
    #region [Methods]
    public ButtonExeliqo produceButton(string pSymbol)
    {
      ButtonExeliqo _producedObject = null;

      // A switch on a string compares exactly and case-sensitively, so "CFG_CLO" or a symbol with
      // a trailing space matches nothing; a null symbol also matches no case.
      switch (pSymbol)
      {
        case "cfg_output_current":
          _producedObject = new ButtonOutputCurrent();
          break;

        case "cfg_clo":
          _producedObject = new ButtonClo();
          break;

        case "cfg_temperature":
          _producedObject = new ButtonTemperature();
          break;

        case "cfg_dc_detection":
          _producedObject = new ButtonDcDetection();
          break;

        case "cfg_recovery_function":
          _producedObject = new ButtonRecoveryFunction();
          break;

        case "cfg_zcom":
          _producedObject = new ButtonZcom();
          break;

        case "cfg_parameter_protection":
          _producedObject = new ButtonParameterProtection();
          break;

        case "cfg_sensor":
          _producedObject = new ButtonSensor();
          break;

        case "cfg_light_control_mode":
          _producedObject = new ButtonLightControlMode();
          break;

        case "cfg_light_sensor":
          _producedObject = new ButtonLightSensor();
          break;

        case "cfg_motion_sensor":
          _producedObject = new ButtonMotionSensor();
          break;

        case "cfg_dali_mode":
          _producedObject = new ButtonDaliMode();
          break;

        case "cfg_detect_and_react":
          _producedObject = new ButtonDetectAndReact();
          break;

        case "cfg_dimming_method":
          _producedObject = new ButtonDimmingMethod();
          break;

        // The two channel symbols and the parallel symbol each get their own button class.
        case "cfg_channel_1":
          _producedObject = new ButtonChannel_1();
          break;

        case "cfg_channel_2":
          _producedObject = new ButtonChannel_2();
          break;

        case "cfg_channel_parallel":
          _producedObject = new ButtonChannel_Parallel();
          break;

        case "cfg_device_type_8":
          _producedObject = new ButtonDeviceType8();
          break;

        // default skipped on purpose
      }

      // The result is null for any unlisted symbol, so callers must test for it before use.
      return _producedObject;
    }
    #endregion
  }
}
