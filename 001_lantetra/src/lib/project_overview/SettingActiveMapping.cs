/*
 * Decides whether an ECG setting counts as active, using a fixed table that ties dependent
 * settings to a controlling setting. The static constructor builds the table: for each of the
 * types A, B and C, two one-byte settings in memory bank 3 depend on one one-byte controlling
 * setting in bank 3. isSettingActive finds the entry for the controller's ECG type and the
 * setting's location, reads the controlling setting's current value from the controller, and
 * reports the setting as inactive when that value equals the target value. Any setting without an
 * entry counts as active.
 */
using lantetra.lib.controller;
using lantetra.lib.ecg_setting;
using lantetra.lib.enums;
using lantetra.lib.interfaces;
using System.Collections.Generic;
using System.Linq;

namespace lantetra.lib.project_overview
{
    static class SettingActiveMapping
    {
        /// <summary>
        /// Each entry pairs a dependent setting's bank, offset and length with its dependency
        /// element. The ECG type that the lookup matches comes from that element.
        /// </summary>
        static List<SettingActiveMapElement> _settingActiveMap;

        static SettingActiveMapping()
        {
            _settingActiveMap = new List<SettingActiveMapElement>();

            // Example: for type A, the settings at bank 3, offsets 11 and 12 (length 1), depend on
            // the one-byte setting at bank 3, offset 10, and are inactive when it holds 0x00. Both
            // entries share this one instance.
            SettingActiveDependencyElement ecgAKeySetActiveDependencyElement = new SettingActiveDependencyElement(3, 10, 1, EcgType.A, 0x00);
            addSettingActiveMapElement(3, 11, 1, ecgAKeySetActiveDependencyElement);
            addSettingActiveMapElement(3, 12, 1, ecgAKeySetActiveDependencyElement);

            SettingActiveDependencyElement ecgBKeySetActiveDependencyElement = new SettingActiveDependencyElement(3, 35, 1, EcgType.B, 0x00);
            addSettingActiveMapElement(3, 36, 1, ecgBKeySetActiveDependencyElement);
            addSettingActiveMapElement(3, 37, 1, ecgBKeySetActiveDependencyElement);

            SettingActiveDependencyElement ecgCKeySetActiveDependencyElement = new SettingActiveDependencyElement(3, 21, 1, EcgType.C, 0x00);
            addSettingActiveMapElement(3, 22, 1, ecgCKeySetActiveDependencyElement);
            addSettingActiveMapElement(3, 23, 1, ecgCKeySetActiveDependencyElement);
        }

        /// <summary>
        /// A null dependency element is dropped, so every stored entry has a non-null
        /// DependencyElement, which the lookup lambda dereferences without checking.
        /// </summary>
        static private void addSettingActiveMapElement(byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength, SettingActiveDependencyElement pDependecyElement)
        {
            if (pDependecyElement != null)
            {
                var settingActiveMapElement = new SettingActiveMapElement(pMemoryBankNumber, pMemoryBankDataOffset, pMemoryBankDataLength, pDependecyElement);

                _settingActiveMap.Add(settingActiveMapElement);
            }
        }

        /// <summary>
        /// An entry matches only when bank, offset, length and ECG type all agree. A setting at a
        /// mapped offset but with a different length therefore gets no entry. The uint type id is
        /// cast straight to EcgType, and the first match, or null, is returned.
        /// </summary>
        static private SettingActiveDependencyElement getSettingActiveDependencyElement(uint pEcgTypeId, byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength)
        {
            SettingActiveDependencyElement settingActiveDependencyElement = null;

            var settingActiveMapElement = _settingActiveMap.Find(x => x.MemoryBankNumber == pMemoryBankNumber &&
                                                                      x.MemoryBankDataOffset == pMemoryBankDataOffset &&
                                                                      x.MemoryBankDataLength == pMemoryBankDataLength &&
                                                                      x.DependencyElement.EcgType == (EcgType)pEcgTypeId);

            if (settingActiveMapElement != null)
            {
                settingActiveDependencyElement = settingActiveMapElement.DependencyElement;
            }

            return settingActiveDependencyElement;
        }

        /// <summary>
        /// Starts at true, so a null controller, a null setting or an unmapped setting all come
        /// back as active.
        /// </summary>
        static public bool isSettingActive(EcgController pController, EcgSetting pSetting)
        {
            var isActive = true;

            if(pController != null && pSetting != null)
            {
                var settingActiveDependencyElement = getSettingActiveDependencyElement(pController.getEcgTypeId(), pSetting.MemBnkNum, pSetting.DataOffset, pSetting.DataLen);

                if (settingActiveDependencyElement != null)
                {
                    var keyReceiverSenderSetting = pController.getSetting(settingActiveDependencyElement.MemoryBankNumber, 
                                                                          settingActiveDependencyElement.MemoryBankDataOffset, 
                                                                          settingActiveDependencyElement.MemoryBankDataLength);
                    var keyReceiverSenderValue = keyReceiverSenderSetting.getValue();

                    // Example: for type B, the setting at bank 3, offset 36 depends on offset 35.
                    // If offset 35 reads 0x00 the result is false (inactive); any other value
                    // gives true.
                    isActive = (settingActiveDependencyElement.TargetValue != keyReceiverSenderValue) ? true : false;
                }
            }
            
            return isActive;
        }



        /// <summary>
        /// declare this class as private to prevent any other class in the namespace
        /// project_overview from using the internal class 
        /// 'SettingActiveMapping.SettingActiveDependencyElement'
        /// </summary>
        private class SettingActiveDependencyElement
        {
            private byte _memoryBankNumber = 0;
            private byte _memoryBankDataOffset = 0;
            private byte _memoryBankDataLength = 0;

            private EcgType _ecgType = EcgType.UNDEFINED;

            /// <summary>
            /// value of the dependency setting at which the
            /// dependent settings are inactive
            /// </summary>
            private byte _targetValue = 0;

            /// <summary>
            /// Holds where the controlling setting lives, which ECG type the rule applies to, and
            /// the value that makes the dependents inactive.
            /// </summary>
            public SettingActiveDependencyElement(byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength, EcgType pEcgType, byte pTargetValue)
            {
                _memoryBankNumber = pMemoryBankNumber;
                _memoryBankDataOffset = pMemoryBankDataOffset;
                _memoryBankDataLength = pMemoryBankDataLength;
                _ecgType = pEcgType;
                _targetValue = pTargetValue;
            }

            public byte MemoryBankNumber
            {
                get
                {
                    return _memoryBankNumber;
                }
            }

            public byte MemoryBankDataOffset
            {
                get
                {
                    return _memoryBankDataOffset;
                }
            }

            public byte MemoryBankDataLength
            {
                get
                {
                    return _memoryBankDataLength;
                }
            }

            public EcgType EcgType
            {
                get
                {
                    return _ecgType;
                }
            }

            public byte TargetValue
            {
                get
                {
                    return _targetValue;
                }
            }
        }

        /// <summary>
        /// Holds the location of one dependent setting plus the element that governs it; the ECG
        /// type is stored only in that element.
        /// </summary>
        private class SettingActiveMapElement
        {
            private byte _memoryBankNumber = 0;
            private byte _memoryBankDataOffset = 0;
            private byte _memoryBankDataLength = 0;

            private SettingActiveDependencyElement _dependencyElement = null;

            public SettingActiveMapElement(byte pMemoryBankNumber, byte pMemoryBankDataOffset, byte pMemoryBankDataLength, SettingActiveDependencyElement pDependencyElement)
            {
                _memoryBankNumber = pMemoryBankNumber;
                _memoryBankDataOffset = pMemoryBankDataOffset;
                _memoryBankDataLength = pMemoryBankDataLength;
                _dependencyElement = pDependencyElement;
            }

            public byte MemoryBankNumber
            {
                get
                {
                    return _memoryBankNumber;
                }
            }

            public byte MemoryBankDataOffset
            {
                get
                {
                    return _memoryBankDataOffset;
                }
            }

            public byte MemoryBankDataLength
            {
                get
                {
                    return _memoryBankDataLength;
                }
            }

            public SettingActiveDependencyElement DependencyElement
            {
                get
                {
                    return _dependencyElement;
                }
            }
        }
    }

}
