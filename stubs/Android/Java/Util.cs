// Stand-in for java.util.Random.
namespace Java.Util
{
    public class Random : Java.Lang.Object
    {
        private readonly System.Random random = new System.Random();

        public int NextInt()
        {
            // Never returns int.MaxValue, unlike java.util.Random.nextInt, which can.
            return random.Next(int.MinValue, int.MaxValue);
        }
    }
}
