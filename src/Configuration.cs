/*
 * Builder for generation settings: chained setters record a usage rate for each PresetKind and a
 * volume range, and three flags ask for terminals.
 */
using System.Collections.Generic;
using System;

namespace AlvoRo
{
    public class Configuration
    {
        public readonly Dictionary<PresetKind, int> PresetUsageRates = new Dictionary<PresetKind, int>();

        public int VolumeMin { get; private set; }

        public int VolumeMax { get; private set; }

        public bool NeedAmmoTerminal { get; set; }

        public bool NeedHealTerminal { get; set; }

        public bool NeedAntidoteTerminal { get; set; }

        /// <summary>
        /// Setting the same kind again overwrites its earlier rate, and returning this lets the
        /// calls be chained.
        /// </summary>
        public Configuration SetUsageRate(PresetKind kind, int rate)
        {
            PresetUsageRates[kind] = rate;
            return this;
        }

        public Configuration SetVolumeLimit(int min, int max)
        {
            VolumeMin = min;
            VolumeMax = max;
            return this;
        }

        /// <summary>
        /// Passes only when every PresetKind value has a rate and both volume bounds are above
        /// zero; the order of min and max is not checked.
        /// </summary>
        public bool IsCorrectlyConfiguried()
        {
            int count = Enum.GetValues(typeof(PresetKind)).Length;
            if (PresetUsageRates.Count != count)
            {
                return false;
            }

            if (VolumeMin <= 0 || VolumeMax <= 0)
            {
                return false;
            }

            return true;
        }
    }
}
