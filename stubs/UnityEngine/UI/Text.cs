// Stand-in for the engine's UI Text: a graphic that holds and shows a string.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        string value = "";
        public string text { get => value; set => this.value = value ?? ""; }
        internal override string shownText => value;
    }
}
