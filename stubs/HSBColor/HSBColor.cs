// Stand-in for the HSBColor script shared among Unity users: a colour by hue, saturation, brightness and alpha, each 0..1.
using UnityEngine;

public struct HSBColor {
    public float h;
    public float s;
    public float b;
    public float a;

    public HSBColor(float h, float s, float b, float a) {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = a;
    }

    public Color ToColor() {
        float r = b, g = b, bl = b;
        if (s != 0) {
            float hue = (h - Mathf.Floor(h)) * 6f;
            int sector = (int)Mathf.Floor(hue);
            float f = hue - sector;
            float p = b * (1f - s);
            float q = b * (1f - s * f);
            float t = b * (1f - s * (1f - f));
            switch (sector) {
                case 0: r = b; g = t; bl = p; break;
                case 1: r = q; g = b; bl = p; break;
                case 2: r = p; g = b; bl = t; break;
                case 3: r = p; g = q; bl = b; break;
                case 4: r = t; g = p; bl = b; break;
                default: r = b; g = p; bl = q; break;
            }
        }
        return new Color(r, g, bl, a);
    }
}
