// Stand-in for the text plug-in's TextAlignmentOptions: where a text sits in its box, a horizontal
// (left 1, centre 2, right 4) and a vertical part (top 0x100, middle 0x200, bottom 0x400,
// midline 0x800).
namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 0x101, Top = 0x102, TopRight = 0x104, Center = 0x202, Bottom = 0x402,
        Midline = 0x802, MidlineLeft = 0x801, MidlineRight = 0x804
    }
}
