/*
 * Bundles a preset with two junction points, one named for the inserted side and one for the
 * preset, as readonly fields set once.
 */
namespace AlvoRo {
    public class AvailablePreset {
        public readonly JunctionPoint InsertJoint;
        public readonly JunctionPoint PresetJoint;
        public readonly Preset Preset;

        public AvailablePreset(JunctionPoint insertJoint, JunctionPoint presetJoint, Preset preset) {
            InsertJoint = insertJoint;
            PresetJoint = presetJoint;
            Preset = preset;
        }
    }
}
