/*
 * A value type that holds a channel's name with its player count and capacity. Each assignment
 * copies all three values.
 */
namespace Bang.GameLogic
{
    public struct Channel
    {
        public Channel(string name, int players, int capacity)
        {
            this.Name = name;
            this.Players = players;
            this.Capacity = capacity;
        }

        public string Name { get; set; }

        public int Players { get; set; }

        public int Capacity { get; set; }
    }
}
