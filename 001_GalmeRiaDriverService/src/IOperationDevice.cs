/*
 * Common output-module controls: select the module, then switch the electrode GPIO pins.
 */
using System.Collections.Generic;

namespace GalmeRia.Driver.Service
{
    public interface IOperationDevice
    {
        void EnableModule();

        void SetDisableAllElectrods();

        void SetEnableElectrods(List<string> electrods);
    }
}
