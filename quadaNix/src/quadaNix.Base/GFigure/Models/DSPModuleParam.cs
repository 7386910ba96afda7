using System.Collections.Generic;
using System.Linq;
using System.Net;
using quadaNix.GFigure.Models.DSP;

namespace quadaNix.GFigure.Models
{
    /// <summary>
    /// 文件传输模块的配置对象: the parameter models of the modules of one device, keyed by module ID.
    /// </summary>
    public class DSPModuleParam
    {
        public IPAddress DevIP { get; set; }

        public Dictionary<string, BaseParam> DicDSPParams { get; } = new Dictionary<string, BaseParam>();

        /// <summary>
        /// Makes the model of a module and keeps it under its ID. Only mixer and router modules
        /// have a model; any other type gives null and nothing is kept.
        /// </summary>
        public BaseParam InitParam(Enum_DSPModuleType moduleType, string moduleID, int index, string name)
        {
            BaseParam param;
            switch (moduleType)
            {
                case Enum_DSPModuleType.Mixer:
                    param = new MainMixer();
                    break;
                case Enum_DSPModuleType.Router:
                    param = new Router();
                    break;
                default:
                    return null;
            }
            param.ModuleID = moduleID;
            param.Index = index;
            param.Name = name;
            DicDSPParams[moduleID] = param;
            return param;
        }

        /// <summary>
        /// Starts the change handling of the values (the linked mixer gains follow each other).
        /// </summary>
        public void InitNotifyValue()
        {
            foreach (MainMixer mixer in DicDSPParams.Values.OfType<MainMixer>())
            {
                mixer.InitNotifyValue();
            }
        }
    }
}
