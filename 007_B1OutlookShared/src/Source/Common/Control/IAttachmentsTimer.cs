using System;

namespace Common.Control
{
    /// <summary>
    /// Tracks total app running time and the last attachment list update; callers can also
    /// overwrite both values.
    /// </summary>
    public interface IAttachmentsTimer
    {
        /// <summary>
        /// Время, прошедшее с момента запуска программы
        /// </summary>
        TimeSpan TotalAppTime { get; set; }
        /// <summary>
        /// Время последнего обновления вложений в списке
        /// </summary>
        DateTime LastUpdateTime { get; set; }
        /// <summary>
        /// Запустить таймер
        /// </summary>
        void StartTimer();
        /// <summary>
        /// Остановить таймер
        /// </summary>
        void StopTimer();
    }
}
