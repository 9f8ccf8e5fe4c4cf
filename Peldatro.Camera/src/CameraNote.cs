namespace Peldatro.Camera
{
    /// <summary>
    /// Класс хранит события, приходящие от камеры о изменении её статуса, состояния потоков
    /// </summary>
    public class CameraNote
    {
        private string cameraStatusChangeNote = "";
        private string streamStatusChangeNote = "";

        public string CameraStatusChangeNote
        {
            get { return cameraStatusChangeNote; }
            set { cameraStatusChangeNote = value; }
        }

        public string StreamStatusChangeNote
        {
            get { return streamStatusChangeNote; }
            set { streamStatusChangeNote = value; }
        }
    }
}
