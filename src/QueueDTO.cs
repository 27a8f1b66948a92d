namespace Infrastructure.Crosscutting.Framework.Models
{
    using System;

    /// <summary>
    /// A workflow or account alert item sent to its queue.
    /// </summary>
    [Serializable]
    public class QueueDTO
    {
    }
}
