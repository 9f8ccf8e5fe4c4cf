namespace Peldatro.Camera
{
    /// <summary>
    /// Вызывается при загрузке очередного изображения в постобработке
    /// </summary>
    public delegate void PostprocessImageHandler(object sender, Peldatro.Player.PostprocessImageEventArgs args);
}
