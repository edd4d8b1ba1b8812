namespace Modbus.Servers
{
    /// <summary>
    /// Сервер
    /// </summary>
    public abstract class ServerBase
    {
        /// <summary>
        /// Обработчик запросов
        /// </summary>
        public IRequestProcessor Processor { get; set; }

        /// <summary>
        /// Запускает сервер
        /// </summary>
        public abstract void Start();

        /// <summary>
        /// Stops the server; implementations undo what Start set up.
        /// </summary>
        public abstract void Stop();

        /// <summary>
        /// Считывает запрос из потока
        /// </summary>
        /// <param name="stream"></param>
        /// <returns>Прочитанный запрос</returns>
        public abstract ApplicationDataUnit ReadRequest(IStream stream);


        /// <summary>
        /// Создает экземпляр запроса конкретного класса, производящего этот запрос
        /// </summary>
        /// <param name="requestAdu">PUD запроса</param>
        /// <returns>Созданный экзмепляр</returns>
        public RequestBase Parse(ApplicationDataUnit requestAdu)
        {
            // The concrete request type is chosen by RequestBuilder; Parse adds no validation of
            // its own.
            return RequestBuilder.Create(requestAdu);
        }
    }
}
