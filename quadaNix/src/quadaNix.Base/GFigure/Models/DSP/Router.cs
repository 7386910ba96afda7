namespace quadaNix.GFigure.Models.DSP
{
    /// <summary>
    /// 路由器: the model of a router module, its crosspoint matrix [input, output].
    /// </summary>
    public class Router : BaseParam, IRouter
    {
        /// <summary>
        /// Channels per side; the matrices have one more row and column so channel numbers from 0
        /// and from 1 both fit.
        /// </summary>
        internal const int ChannelCount = 64;

        public Router()
        {
            MixMatrix = new NotifyValue<bool>[ChannelCount + 1, ChannelCount + 1];
            for (int i = 0; i <= ChannelCount; i++)
            {
                for (int o = 0; o <= ChannelCount; o++)
                {
                    MixMatrix[i, o] = new NotifyValue<bool>();
                }
            }
        }

        public NotifyValue<bool>[,] MixMatrix { get; }
    }
}
