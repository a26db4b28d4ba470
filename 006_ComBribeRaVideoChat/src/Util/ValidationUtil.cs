namespace Com.BribeRa.VideoChat.Util
{
    public static class ValidationUtil
    {
        /// <summary>
        /// Whether two texts are equal, an empty text counting as equal to none.
        /// </summary>
        public static bool EqualsWithNullCheck(string first, string second)
        {
            if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(second))
                return string.IsNullOrEmpty(first) && string.IsNullOrEmpty(second);
            return first == second;
        }
    }
}
