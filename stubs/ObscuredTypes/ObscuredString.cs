// Stand-in for Anti-Cheat Toolkit's ObscuredString: a plain string holder, converting both ways
// (null stays null, as with the toolkit's class).
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public sealed class ObscuredString
    {
        private readonly string value;

        private ObscuredString(string value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredString(string value)
        {
            return value == null ? null : new ObscuredString(value);
        }

        public static implicit operator string(ObscuredString obscured)
        {
            return obscured == null ? null : obscured.value;
        }

        public override string ToString()
        {
            return value;
        }
    }
}
