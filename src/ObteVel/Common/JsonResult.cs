namespace ObteVel.Common
{
    /// <summary>
    /// 接口返回结果
    /// </summary>
    public class JsonResult<T>
    {
        public int Code { get; set; }

        public string Msg { get; set; }

        public int AllCount { get; set; }

        public T Data { get; set; }
    }
}
