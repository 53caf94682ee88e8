namespace V_AnimationSystem {

    /// <summary>
    /// Which part of a unit a skeleton animation moves: a preset part, or a custom one known by its
    /// name.
    /// </summary>
    public class BodyPart {

        public enum Preset {
            Custom,
            Head,
            Body,
            Weapon,
            Secondary,
            LeftArm,
            RightArm,
            LeftLeg,
            RightLeg,
            Eyes,
            Eyes2,
        }

        public Preset preset;
        public string customName;

        public BodyPart(Preset preset, string customName = "") {
            this.preset = preset;
            this.customName = customName;
        }

        /// <summary>
        /// The name composites and body part lookups use: the custom name for a custom part, else
        /// the preset's name.
        /// </summary>
        public string GetName() {
            return preset == Preset.Custom ? customName : preset.ToString();
        }
    }
}
