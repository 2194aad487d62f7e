namespace Trigger
{
    /// <summary>
    /// The in-room stages in the order they are found; each value is the quest index that the
    /// stage's markers open.
    /// </summary>
    public static class Droid
    {
        public const int Entry = 0;
        public const int Obstacle = 1;
        public const int Direction = 2;
        public const int Interior = 3;
        public const int Exterior = 4;
        public const int Exit = 5;
    }
}
