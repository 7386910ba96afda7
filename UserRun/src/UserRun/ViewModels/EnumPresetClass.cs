/*
 * Keeps a static table from preset numbers 0 to 15 to display text read from the running WPF
 * application's resources. It also offers two static helpers that fetch a device's OutputSource
 * and SystemSetting objects from the shared per-IP parameter collection. The static constructor
 * fills the table before EnumPresetClass is first used, and calling init again rebuilds it from
 * the current resources.
 */
using System;
using System.Collections.Generic;
using UserRun.Models;
using quadaNix.Common;
using System.Windows;

namespace UserRun.ViewModels
{
    public class EnumPresetClass
    {
        static Dictionary<int, String> _StringMainPresetDic;
        /// <summary>
        /// Only init can replace the table; readers get whichever dictionary was assigned last.
        /// </summary>
        public static Dictionary<int, String> StringMainPresetDic
        {
            get { return _StringMainPresetDic; }
            private set { _StringMainPresetDic = value; }
        }

        /// <summary>
        /// Needs Application.Current, with resources named Preset00 to Preset15 already loaded,
        /// because init calls ToString on each lookup result.
        /// </summary>
        static EnumPresetClass()
        {
            StringMainPresetDic = new Dictionary<int, string>();
            init();
        }
        public static void init()
        {
            // A new dictionary is assigned rather than the old one edited, so a reference taken
            // earlier keeps the previous texts.
            StringMainPresetDic = new Dictionary<int, string>()
            {
                {0,Application.Current.TryFindResource("Preset00").ToString()},
                {1,Application.Current.TryFindResource("Preset01").ToString()},
                {2,Application.Current.TryFindResource("Preset02").ToString()},
                {3,Application.Current.TryFindResource("Preset03").ToString()},
                {4,Application.Current.TryFindResource("Preset04").ToString()},
                {5,Application.Current.TryFindResource("Preset05").ToString()},
                {6,Application.Current.TryFindResource("Preset06").ToString()},
                {7,Application.Current.TryFindResource("Preset07").ToString()},
                {8,Application.Current.TryFindResource("Preset08").ToString()},
                {9,Application.Current.TryFindResource("Preset09").ToString()},
                {10,Application.Current.TryFindResource("Preset10").ToString()},
                {11,Application.Current.TryFindResource("Preset11").ToString()},
                {12,Application.Current.TryFindResource("Preset12").ToString()},
                {13,Application.Current.TryFindResource("Preset13").ToString()},
                {14,Application.Current.TryFindResource("Preset14").ToString()},
                {15,Application.Current.TryFindResource("Preset15").ToString()},
            };

        }
    }
    public class OutputViewModel
    {
        /// <summary>
        /// Returns the first entry stored under OUTPUTPARAMKEY for the device, or a new
        /// OutputSource when the IP has no parameter manager.
        /// </summary>
        public static OutputSource OutputModel(System.Net.IPAddress DevIP)
        {
            if (ParamManagerCollection.DicParamManager.ContainsKey(DevIP))
            {
                return (OutputSource)ParamManagerCollection.DicParamManager[DevIP].DspParamDic[ClassFieldInfoEntity.OUTPUTPARAMKEY][0];
            }
            return new OutputSource();
        }
    }
    public class SystemSettingViewModel
    {
        /// <summary>
        /// Unlike OutputModel there is no ContainsKey check, so the IP must already be in
        /// DicParamManager or the indexer throws KeyNotFoundException.
        /// </summary>
        public static SystemSetting Model(System.Net.IPAddress DevIP)
        {
            return (SystemSetting)ParamManagerCollection.DicParamManager[DevIP].DspParamDic[ClassFieldInfoEntity.SYSTEMSETTING_KEY][0];
        }
    }
}
