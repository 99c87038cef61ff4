/*
 * Queues 2D draw requests into fixed parallel arrays that share the slot index req_cnt, and sets
 * up the cameras and layers for 3D objects. Sprites, rectangles, triangles and lines are clipped
 * against the current clip rectangle where they are axis-aligned, then write their vertices, UVs,
 * colours, vertex count and flags into the next slot and advance req_cnt. Text glyphs only reserve
 * a slot and record their request in font_str_req_dict, so dynamic_font_pos_recalc must run after
 * all glyphs are queued to fill those slots. Clip rectangles can be saved and restored on a small
 * stack, and the g3d_ methods bind cameras and GameObjects to cam_layer.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;

public partial class gameSystem {
    /// <summary>
    /// Camera objects indexed by cam_layer; g3d_req_init picks the active one from here.
    /// </summary>
    private GameObject[] gcam_tbl = new GameObject[8];
    /// <summary>
    /// The req_ arrays are parallel: one index is one queued primitive, req_cnt is the next free
    /// slot, and 5000 slots fit in a frame.
    /// </summary>
    private int[] req_tno = new int[5000];
    private Vector3[][] req_vert = new Vector3[5000][];
    private Vector2[][] req_uv = new Vector2[5000][];
    /// <summary>
    /// Per-vertex colours; indices 0 to 3 are top-left, top-right, bottom-right and bottom-left for
    /// the axis-aligned quads built here.
    /// </summary>
    private Color[][] req_col = new Color[5000][];
    private int[] req_vcnt = new int[5000];
    /// <summary>
    /// Bit value 1 is set for textured entries (sprites and glyphs) by drawImage and
    /// dynamic_font_pos_recalc; the untextured paths store the caller's flag as given, and 16 is
    /// the value used here for additive blending.
    /// </summary>
    private int[] req_flg = new int[5000];
    /// <summary>
    /// Fonts indexed by font_idx; the atlas texture for font n is tex_tbl[199 + n].
    /// </summary>
    private Font[] tex_font_res = new Font[1];
    /// <summary>
    /// Stack of saved clip rectangles, four ints each (x, y, w, h), with save_clip_idx as the next
    /// free entry, so pushes can nest ten deep.
    /// </summary>
    private int[][] save_clip = new int[10][];
    /// <summary>
    /// Converts a pixel rectangle of texture tno into four UVs inset by pofs on every side, with v
    /// flipped because texture v grows upward. Example: on a 256-wide texture with pofs 0, x 64 and
    /// w 32 give u0 0.25 and u1 0.375. A non-zero hanten swaps u0 and u1, mirroring the image
    /// horizontally.
    /// </summary>
    private void set_uv(Vector2[] uv, int tno, float x, float y, float w, float h, int hanten) {
        float u0 = (x + this.pofs) / (float)this.tex_tbl[tno].width;
        float v0 = 1f - (y + this.pofs) / (float)this.tex_tbl[tno].height;
        float u1 = (x + w - this.pofs) / (float)this.tex_tbl[tno].width;
        float v1 = 1f - (y + h - this.pofs) / (float)this.tex_tbl[tno].height;
        if (hanten == 0) {
            uv[0] = new Vector2(u0, v0);
            uv[1] = new Vector2(u1, v0);
            uv[2] = new Vector2(u1, v1);
            uv[3] = new Vector2(u0, v1);
        } else {
            uv[0] = new Vector2(u1, v0);
            uv[1] = new Vector2(u0, v0);
            uv[2] = new Vector2(u0, v1);
            uv[3] = new Vector2(u1, v1);
        }
    }
    /// <summary>
    /// Queues a textured quad: (u, v, w, h) is the source rectangle in texture pixels, sx and sy
    /// scale it on screen, roll is in degrees and (rcx, rcy) is the pivot in source pixels. The
    /// four colours go to the corners in top-left, top-right, bottom-right, bottom-left order.
    /// </summary>
    private void drawImage(int tno, float x, float y, float u, float v, float w, float h, float sx, float sy, float roll, int rcx, int rcy, Color col0, Color col1, Color col2, Color col3, int flg, int hanten) {
        // A texture number with no loaded texture queues nothing and leaves req_cnt unchanged.
        if (this.tex_tbl[tno] == null) {
            return;
        }
        // Moves the origin back by draw_pofs and grows the size by the same amount.
        x -= this.draw_pofs;
        y -= this.draw_pofs;
        w += this.draw_pofs;
        h += this.draw_pofs;
        // Clipping is skipped for rotated sprites, whose quad is no longer axis-aligned. Screen
        // overflow is divided by the scale to get source pixels. Example: clip_x 10, x 4, sx 2 cut
        // 6 screen pixels, so w drops by 3 source pixels, u advances by 3 and x becomes 10.
        if (this.clip_enable_flg && roll == 0f) {
            if (x < (float)this.clip_x) {
                w -= ((float)this.clip_x - x) / sx;
                // A mirrored image shows the source's right side at its left screen edge, so u
                // stays put and the shorter w drops source pixels from the right.
                if (hanten == 0) {
                    u += ((float)this.clip_x - x) / sx;
                }
                x = (float)this.clip_x;
            }
            if (y < (float)this.clip_y) {
                h -= ((float)this.clip_y - y) / sy;
                v += ((float)this.clip_y - y) / sy;
                y = (float)this.clip_y;
            }
            if (x + w * sx > (float)(this.clip_x + this.clip_w)) {
                // A mirrored image shows the source's left side at its right screen edge, so the
                // cut-off part is skipped by advancing u.
                if (hanten != 0) {
                    u += w - ((float)(this.clip_x + this.clip_w) - x) / sx;
                }
                w = ((float)(this.clip_x + this.clip_w) - x) / sx;
            }
            if (y + h * sy > (float)(this.clip_y + this.clip_h)) {
                h = ((float)(this.clip_y + this.clip_h) - y) / sy;
            }
            // A sprite wholly outside the clip rectangle is dropped without using a slot.
            if (w <= 0f || h <= 0f) {
                return;
            }
        }
        float right = x + w * sx;
        float bottom = y + h * sy;
        this.req_tno[this.req_cnt] = tno;
        this.set_vert(this.req_vert[this.req_cnt], x, y, right, y, right, bottom, x, bottom);
        if (roll != 0f) {
            // roll_vert receives 360 minus the angle, e.g. a roll of 90 is passed as 270, turning
            // about the scaled pivot point.
            roll = 360f - roll;
            this.roll_vert(this.req_vert[this.req_cnt], roll, x + (float)rcx * sx, y + (float)rcy * sy);
        }
        this.set_uv(this.req_uv[this.req_cnt], tno, u, v, w, h, hanten);
        this.req_col[this.req_cnt][0] = col0;
        this.req_col[this.req_cnt][1] = col1;
        this.req_col[this.req_cnt][2] = col2;
        this.req_col[this.req_cnt][3] = col3;
        this.req_vcnt[this.req_cnt] = 4;
        // OR-ing in 1 marks the slot as textured whatever flag the caller gave.
        this.req_flg[this.req_cnt] = (flg | 1);
        this.req_cnt++;
    }
    /// <summary>
    /// Same clipping as drawImage without scale or UVs. Example: with a clip of x 0 to 100, x 90
    /// and w 20 become w 10. req_tno is not written, so the slot's texture number is left as it
    /// was.
    /// </summary>
    private void fillRect(float x, float y, float w, float h, int flg, Color col0, Color col1, Color col2, Color col3) {
        if (this.clip_enable_flg) {
            if (x < (float)this.clip_x) {
                w -= (float)this.clip_x - x;
                x = (float)this.clip_x;
            }
            if (y < (float)this.clip_y) {
                h -= (float)this.clip_y - y;
                y = (float)this.clip_y;
            }
            if (x + w > (float)(this.clip_x + this.clip_w)) {
                w = (float)(this.clip_x + this.clip_w) - x;
            }
            if (y + h > (float)(this.clip_y + this.clip_h)) {
                h = (float)(this.clip_y + this.clip_h) - y;
            }
            if (w <= 0f || h <= 0f) {
                return;
            }
        }
        float right = x + w;
        float bottom = y + h;
        this.set_vert(this.req_vert[this.req_cnt], x, y, right, y, right, bottom, x, bottom);
        this.req_col[this.req_cnt][0] = col0;
        this.req_col[this.req_cnt][1] = col1;
        this.req_col[this.req_cnt][2] = col2;
        this.req_col[this.req_cnt][3] = col3;
        this.req_vcnt[this.req_cnt] = 4;
        this.req_flg[this.req_cnt] = (flg | 0);
        this.req_cnt++;
    }
    /// <summary>
    /// Draws the outline as four one-pixel lines (top, bottom, left, right), so the corners are
    /// covered twice; the two vertical ones use drawLine's vertical clipping path.
    /// </summary>
    private void drawRect(float x, float y, float w, float h, Color col) {
        this.drawLine(x, y, x + w, y, col);
        this.drawLine(x, y + h, x + w, y + h, col);
        this.drawLine(x, y, x, y + h, col);
        this.drawLine(x + w, y, x + w, y + h, col);
    }
    /// <summary>
    /// Queues a single triangle as a three-vertex slot; the unused fourth vertex is zeroed.
    /// SPR_BLEND_ADD is turned into the additive flag 16 that the rectangle fills also use.
    /// </summary>
    private void fillTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col0, Color col1, Color col2) {
        if (flg == Glb.Def.SPR_BLEND_ADD) {
            flg = 16;
        }
        this.set_vert(this.req_vert[this.req_cnt], x0, y0, x1, y1, x2, y2, 0f, 0f);
        this.req_col[this.req_cnt][0] = col0;
        this.req_col[this.req_cnt][1] = col1;
        this.req_col[this.req_cnt][2] = col2;
        this.req_vcnt[this.req_cnt] = 3;
        this.req_flg[this.req_cnt] = (flg | 0);
        this.req_cnt++;
    }
    /// <summary>
    /// Outlines a triangle with three one-pixel lines that carry the blend flag, mapped to 16 for
    /// SPR_BLEND_ADD as in fillTriangle.
    /// </summary>
    private void drawTriangle(float x0, float y0, float x1, float y1, float x2, float y2, int flg, Color col) {
        if (flg == Glb.Def.SPR_BLEND_ADD) {
            flg = 16;
        }
        this.drawLine(x0, y0, x1, y1, col, 1f, flg);
        this.drawLine(x1, y1, x2, y2, col, 1f, flg);
        this.drawLine(x0, y0, x2, y2, col, 1f, flg);
    }
    /// <summary>
    /// Draws a line as a quad that starts at (x0, y0), is len long and h thick, and is then rotated
    /// about its start by the line's angle.
    /// </summary>
    private void drawLine(float x0, float y0, float x1, float y1, Color col, float h, int flg) {
        // Moves the line up by h/2 - 0.5 so the thickness is centred on the given y; h 1 gives no
        // shift and h 3 gives a shift of 1.
        y0 -= h / 2f - 0.5f;
        y1 -= h / 2f - 0.5f;
        // A vertical line is clipped on its endpoints, since its quad is rotated after clipping.
        if (this.clip_enable_flg && x0 == x1) {
            // A vertical line outside the half-open range [clip_x, clip_x + clip_w) is dropped.
            if (x0 < (float)this.clip_x || x0 >= (float)(this.clip_x + this.clip_w)) {
                return;
            }
            float top = System.Math.Max(System.Math.Min(y0, y1), (float)this.clip_y);
            // The lower limit is pulled in by 1.4 to offset the 1.4 added to the length later.
            // Example: clip_y 0, clip_h 100 and y from 50 to 200 give an end of 98.6, a length of
            // 48.6 + 1.4 = 50, and a quad that stops at y 100.
            float end = System.Math.Min(System.Math.Max(y0, y1), (float)(this.clip_y + this.clip_h) - 1.4f);
            if (end < top) {
                return;
            }
            y0 = top;
            y1 = end;
        }
        // The 1.4 pixels added make the quad reach past both endpoint pixels.
        float len = (float)System.Math.Sqrt((double)((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0))) + 1.4f;
        // Angle in degrees, with y negated because screen y grows downward: left to right gives 0,
        // straight down gives -90 and right to left gives 180.
        float angle = (float)(System.Math.Atan2((double)(y0 - y1), (double)(x1 - x0)) / 0.017453292519943295);
        // Only left-to-right horizontal lines (angle 0) are clipped here as rectangles; other
        // slanted or reversed lines are queued unclipped.
        if (this.clip_enable_flg && angle == 0f) {
            if (x0 < (float)this.clip_x) {
                len -= (float)this.clip_x - x0;
                x0 = (float)this.clip_x;
            }
            if (y0 < (float)this.clip_y) {
                h -= (float)this.clip_y - y0;
                y0 = (float)this.clip_y;
            }
            if (x0 + len > (float)(this.clip_x + this.clip_w)) {
                len = (float)(this.clip_x + this.clip_w) - x0;
            }
            if (y0 + h > (float)(this.clip_y + this.clip_h)) {
                h = (float)(this.clip_y + this.clip_h) - y0;
            }
            if (len <= 0f || h <= 0f) {
                return;
            }
        }
        float right = x0 + len;
        float bottom = y0 + h;
        this.set_vert(this.req_vert[this.req_cnt], x0, y0, right, y0, right, bottom, x0, bottom);
        if (angle != 0f) {
            // The pivot is the middle of the quad's start edge, so the line turns about its first
            // endpoint.
            this.roll_vert(this.req_vert[this.req_cnt], angle, x0 + 0.5f, y0 + h / 2f);
        }
        for (int i = 0; i < 4; i++) {
            this.req_col[this.req_cnt][i] = col;
        }
        this.req_vcnt[this.req_cnt] = 4;
        this.req_flg[this.req_cnt] = (flg | 0);
        this.req_cnt++;
    }
    /// <summary>
    /// One pixel thick with flag 0.
    /// </summary>
    private void drawLine(float x0, float y0, float x1, float y1, Color col) {
        this.drawLine(x0, y0, x1, y1, col, 1f, 0);
    }
    /// <summary>
    /// Clamps the requested clip rectangle to the screen, whose left and top limits are -screen_ofx
    /// and -screen_ofy. Example: screen_ofx 20, x -30 and sx 100 give x -20 and sx 90.
    /// </summary>
    private void setClip(int x, int y, int sx, int sy) {
        if (x < -this.screen_ofx) {
            sx += x - -this.screen_ofx;
            x = -this.screen_ofx;
        }
        if (y < -this.screen_ofy) {
            sy += y - -this.screen_ofy;
            y = -this.screen_ofy;
        }
        if (x + sx > this.screen_width) {
            sx = this.screen_width - x;
        }
        if (y + sy > this.screen_height) {
            sy = this.screen_height - y;
        }
        this.clip_x = x;
        this.clip_y = y;
        this.clip_w = sx;
        this.clip_h = sy;
    }
    /// <summary>
    /// Stores the clip rectangle exactly as given, without clamping it to the screen.
    /// </summary>
    private void setClip2(int x, int y, int sx, int sy) {
        this.clip_x = x;
        this.clip_y = y;
        this.clip_w = sx;
        this.clip_h = sy;
    }
    /// <summary>
    /// Saves the current clip rectangle; each push must be matched by a setClipPop.
    /// </summary>
    private void setClipPush() {
        this.save_clip[this.save_clip_idx][0] = this.clip_x;
        this.save_clip[this.save_clip_idx][1] = this.clip_y;
        this.save_clip[this.save_clip_idx][2] = this.clip_w;
        this.save_clip[this.save_clip_idx][3] = this.clip_h;
        this.save_clip_idx++;
    }
    /// <summary>
    /// The restored rectangle goes back through setClip, so it is clamped to the screen again.
    /// </summary>
    private void setClipPop() {
        this.save_clip_idx--;
        this.setClip(this.save_clip[this.save_clip_idx][0], this.save_clip[this.save_clip_idx][1], this.save_clip[this.save_clip_idx][2], this.save_clip[this.save_clip_idx][3]);
    }
    /// <summary>
    /// Records the last camera layer in use: cam_layer 3 gives 2, while 1 and 0 are kept as they
    /// are.
    /// </summary>
    public void req_end() {
        int layer = this.cam_layer;
        if (layer > 1) {
            layer--;
        }
        this.end_cam_layer = layer;
    }
    /// <summary>
    /// Splits a 0xRRGGBB value into channels with full alpha; e.g. 0xFF8000 gives r 1, g about
    /// 0.502 and b 0.
    /// </summary>
    private void setColor(int rgb) {
        this.req_col2 = new Color((float)(rgb >> 16 & 255) / 255f, (float)(rgb >> 8 & 255) / 255f, (float)(rgb & 255) / 255f, 1f);
    }
    /// <summary>
    /// Same split, with alpha taken in the range 0 to 255.
    /// </summary>
    private void setColor(int rgb, int a) {
        this.req_col2 = new Color((float)(rgb >> 16 & 255) / 255f, (float)(rgb >> 8 & 255) / 255f, (float)(rgb & 255) / 255f, (float)a / 255f);
    }
    /// <summary>
    /// Numbers from 200 up name pattern entries stored in all_ptn as four ints (u, v, w, h), so 203
    /// reads all_ptn[14]; lower numbers give the whole texture's size.
    /// </summary>
    private int ptn_getWidth(int num) {
        if (num >= 200) {
            num -= 200;
            return this.gameLibWork.all_ptn[num * 4 + 2];
        }
        return this.tex_getWidth(num);
    }
    private int ptn_getHeight(int num) {
        if (num >= 200) {
            num -= 200;
            return this.gameLibWork.all_ptn[num * 4 + 3];
        }
        return this.tex_getHeight(num);
    }
    /// <summary>
    /// For a pattern, the texture comes from all_idx through shared_data.all_img and the source
    /// rectangle from all_ptn; for a plain texture number, the whole texture is drawn from (0, 0).
    /// rgb_alpha greys all three channels equally, and the sprite is never rotated or mirrored.
    /// </summary>
    private void _drawImage_f(int num, int x, int y, float perx, float pery, float alpha, float rgb_alpha) {
        int tno;
        float w;
        float h;
        float u;
        float v;
        if (num >= 200) {
            num -= 200;
            tno = this.shared_data.all_img[(int)this.gameLibWork.all_idx[num]];
            w = (float)this.gameLibWork.all_ptn[num * 4 + 2];
            h = (float)this.gameLibWork.all_ptn[num * 4 + 3];
            u = (float)this.gameLibWork.all_ptn[num * 4];
            v = (float)this.gameLibWork.all_ptn[num * 4 + 1];
        } else {
            tno = num;
            w = (float)this.ptn_getWidth(num);
            h = (float)this.ptn_getHeight(num);
            u = 0f;
            v = 0f;
        }
        Color col = new Color(rgb_alpha, rgb_alpha, rgb_alpha, alpha);
        this.drawImage(tno, (float)x, (float)y, u, v, w, h, perx, pery, 0f, 0, 0, col, col, col, col, 0, 0);
    }
    /// <summary>
    /// Takes percentages: 100 means a scale or intensity of 1.0, and perx 50 draws at half width.
    /// </summary>
    private void _drawImage(int num, int x, int y, int perx, int pery, int alpha, int rgb_alpha) {
        this._drawImage_f(num, x, y, (float)perx / 100f, (float)pery / 100f, (float)alpha / 100f, (float)rgb_alpha / 100f);
    }
    private void _drawImage(int num, int x, int y, int perx, int pery) {
        this._drawImage(num, x, y, perx, pery, 100, 100);
    }
    private void _drawImage(int num, int x, int y) {
        this._drawImage(num, x, y, 100, 100);
    }
    /// <summary>
    /// Centres horizontally only, using the unscaled width; y stays the top edge.
    /// </summary>
    private void _drawImageCenter(int num, int x, int y) {
        x -= this.ptn_getWidth(num) / 2;
        this._drawImage(num, x, y);
    }
    /// <summary>
    /// Fills with the current colour req_col2 on all four corners.
    /// </summary>
    private void fillRect(int x, int y, int w, int h, int flg) {
        this.fillRect((float)x, (float)y, (float)w, (float)h, flg, this.req_col2, this.req_col2, this.req_col2, this.req_col2);
    }
    private void __fillRect(int x, int y, int w, int h) {
        this.fillRect(x, y, w, h, 0);
    }
    /// <summary>
    /// alpha is a percentage here (0 to 100), unlike fillRect_halfRGB.
    /// </summary>
    private void fillRect_half(int x, int y, int w, int h, int alpha) {
        Color color = new Color(this.req_col2.r, this.req_col2.g, this.req_col2.b, (float)alpha / 100f);
        this.fillRect((float)x, (float)y, (float)w, (float)h, 0, color, color, color, color);
    }
    /// <summary>
    /// alpha is on a 0 to 255 scale, and SPR_BLEND_ADD selects the additive flag 16.
    /// </summary>
    private void fillRect_halfRGB(int x, int y, int w, int h, int rgb, int alpha, int blend) {
        float r = (float)(rgb >> 16 & 255) / 255f;
        float g = (float)(rgb >> 8 & 255) / 255f;
        float b = (float)(rgb & 255) / 255f;
        Color col = new Color(r, g, b, (float)alpha / 255f);
        int flg = 0;
        if (blend == Glb.Def.SPR_BLEND_ADD) {
            flg = 16;
        }
        this.fillRect((float)x, (float)y, (float)w, (float)h, flg, col, col, col, col);
    }
    /// <summary>
    /// Both alphas are percentages. With the corner order top-left, top-right, bottom-right,
    /// bottom-left, vec 0 without SPR_BLEND_YOKO puts rgb0 on top and rgb1 at the bottom; the other
    /// cases put rgb0 on the left and rgb1 on the right.
    /// </summary>
    private void fill_gradation(int x, int y, int w, int h, int rgb0, int rgb1, int alpha0, int alpha1, int blend, int vec) {
        Color col = new Color((float)(rgb0 >> 16 & 255) / 255f, (float)(rgb0 >> 8 & 255) / 255f, (float)(rgb0 & 255) / 255f, (float)alpha0 / 100f);
        Color col2 = new Color((float)(rgb1 >> 16 & 255) / 255f, (float)(rgb1 >> 8 & 255) / 255f, (float)(rgb1 & 255) / 255f, (float)alpha1 / 100f);
        int flg = 0;
        if (blend == Glb.Def.SPR_BLEND_ADD) {
            flg = 16;
        }
        if (blend == Glb.Def.SPR_BLEND_YOKO) {
            if (vec == 0) {
                this.fillRect((float)x, (float)y, (float)w, (float)h, flg, col, col2, col2, col);
            } else {
                this.fillRect((float)x, (float)y, (float)w, (float)h, flg, col, col2, col2, col);
            }
        } else if (vec == 0) {
            this.fillRect((float)x, (float)y, (float)w, (float)h, flg, col, col, col2, col2);
        } else {
            this.fillRect((float)x, (float)y, (float)w, (float)h, flg, col, col2, col2, col);
        }
    }
    private void drawRect(int x, int y, int w, int h) {
        this.drawRect((float)x, (float)y, (float)w, (float)h, this.req_col2);
    }
    private void drawLine(int x0, int y0, int x1, int y1) {
        this.drawLine((float)x0, (float)y0, (float)x1, (float)y1, this.req_col2);
    }
    /// <summary>
    /// Ends at x + w - 1, so w counts both end pixels inclusively; x 10 and w 5 draw from 10 to 14.
    /// </summary>
    private void drawLineWidth(int x, int y, int w) {
        this.drawLine(x, y, x + w - 1, y);
    }
    /// <summary>
    /// Vertical version of drawLineWidth: y 10 and h 5 draw from 10 to 14.
    /// </summary>
    private void drawLineHeight(int x, int y, int h) {
        this.drawLine(x, y, x, y + h - 1);
    }
    private void font_init() {
        this.set_font_type(0);
    }
    /// <summary>
    /// Type 0 picks 20 or 18 and type 1 picks 14 or 13 depending on gameSystem.japan; other types
    /// leave font_size unchanged.
    /// </summary>
    private void set_font_type(int type) {
        if (type != 0) {
            if (type != 1) {
                return;
            }
            if (gameSystem.japan) {
                this.font_size = 14;
            } else {
                this.font_size = 13;
            }
        } else if (gameSystem.japan) {
            this.font_size = 20;
        } else {
            this.font_size = 18;
        }
    }
    /// <summary>
    /// Changes the size only when gameSystem.japan is false.
    /// </summary>
    private void set_font_type_eng(int size) {
        if (!gameSystem.japan) {
            this.font_size = size;
        }
    }
    /// <summary>
    /// Shrinks the size by 2 when gameSystem.japan is set, otherwise by 4 with a floor of 18; so 20
    /// becomes 18 either way, and 16 becomes 14 or 18.
    /// </summary>
    private void set_font_type2(int size) {
        if (gameSystem.japan) {
            this.font_size = size - 2;
        } else {
            this.font_size = size - 4;
            if (this.font_size < 18) {
                this.font_size = 18;
            }
        }
    }
    /// <summary>
    /// Takes up to moji_max leading characters, draws them when write_flg is set, and returns x
    /// advanced by their width. Example: "ABCDE" with moji_max 3 draws "ABC". A null string returns
    /// 0 rather than x, and an empty one returns x unchanged.
    /// </summary>
    private int drawString_sub(string str, int x, int y, bool write_flg, int moji_max) {
        string sub_str = string.Empty;
        int count = 0;
        Color save_col = this.req_col2;
        if (str == null) {
            return 0;
        }
        int i;
        for (i = 0; i < str.Length; i++) {
            char c = str[i];
            if (count < moji_max) {
                sub_str += c;
                count++;
            }
            if (count >= moji_max) {
                break;
            }
        }
        if (sub_str != string.Empty) {
            if (write_flg) {
                this.drawString_wt(sub_str, x, y);
            }
            x += this.str_getWidth(sub_str);
        }
        // Puts back the colour saved on entry, so a change to req_col2 during drawing does not
        // outlast the call.
        this.req_col2 = save_col;
        return x;
    }
    private void drawString(string str, int x, int y) {
        // Draws at most 255 characters.
        this.drawString_sub(str, x, y, true, 255);
    }
    private void drawString_wt(string str, int x, int y) {
        this.tex_font_req(str, x, y, this.req_col2);
    }
    /// <summary>
    /// Moves x back by half the string's width so the text is centred on the given x.
    /// </summary>
    private void _drawStringCenter(string str, int x, int y) {
        x -= this.str_getWidth(str) / 2;
        this.drawString(str, x, y);
    }
    /// <summary>
    /// Moves x back by the full width so the text ends at the given x.
    /// </summary>
    private void drawStringRight(string str, int x, int y) {
        x -= this.str_getWidth(str);
        this.drawString(str, x, y);
    }
    /// <summary>
    /// Reserves a slot for one glyph without filling the arrays yet. It records the glyph's screen
    /// rectangle, colour, flag, character, the clip rectangle in force now and the font index under
    /// the slot number, for dynamic_font_pos_recalc to finish.
    /// </summary>
    private void draw_dynamic_str_tex(int tno, float x, float y, float sx, float sy, Color col, int flg, CharacterInfo cinfo, int font_idx) {
        x -= this.draw_pofs;
        y -= this.draw_pofs;
        Rect vert = cinfo.vert;
        x += vert.x * sx;
        y -= vert.y * sx;
        float right = x + vert.width * sx;
        float bottom = y - vert.height * sy;
        gameSystem.FontStrReqPos fontStrReqPos = new gameSystem.FontStrReqPos();
        fontStrReqPos.x = x;
        fontStrReqPos.y = y;
        fontStrReqPos.r = right;
        fontStrReqPos.b = bottom;
        fontStrReqPos.col = col;
        fontStrReqPos.flg = flg;
        // The glyph is kept as a one-character string, used both to request it into the atlas and
        // to look it up later.
        fontStrReqPos.str = ((char)cinfo.index).ToString();
        fontStrReqPos.cx = this.clip_x;
        fontStrReqPos.cy = this.clip_y;
        fontStrReqPos.cw = this.clip_w;
        fontStrReqPos.ch = this.clip_h;
        fontStrReqPos.font_idx = font_idx;
        // Dictionary.Add throws on a repeated key; keys are unique because req_cnt advances right
        // after.
        this.font_str_req_dict.Add(this.req_cnt, fontStrReqPos);
        this.req_cnt++;
    }
    /// <summary>
    /// Fills the glyph slots reserved by draw_dynamic_str_tex, then empties the dictionary. With
    /// font_render_flg 0, every character is requested first, since RequestCharactersInTexture can
    /// rebuild the font atlas and move UVs, so UVs are read only after all requests. A glyph that
    /// GetCharacterInfo cannot find leaves its slot unwritten.
    /// </summary>
    private void dynamic_font_pos_recalc() {
        if (this.font_render_flg == 0) {
            foreach (gameSystem.FontStrReqPos req in this.font_str_req_dict.Values) {
                this.tex_font_res[req.font_idx].RequestCharactersInTexture(req.str);
            }
        }
        foreach (int idx in this.font_str_req_dict.Keys) {
            gameSystem.FontStrReqPos fontStrReqPos = this.font_str_req_dict[idx];
            CharacterInfo characterInfo;
            if (this.tex_font_res[fontStrReqPos.font_idx].GetCharacterInfo(fontStrReqPos.str[0], out characterInfo)) {
                Rect uv = characterInfo.uv;
                float half = 0.5f;
                float clip_b;
                float clip_r;
                float clip_t;
                float clip_l;
                clip_l = (clip_t = (clip_r = (clip_b = 0f)));
                // Clips against the rectangle saved with the request, not the current one, and
                // remembers each cut in pixels so the UVs can be trimmed to match.
                if (fontStrReqPos.x < (float)fontStrReqPos.cx) {
                    clip_l = (float)(fontStrReqPos.cx - fontStrReqPos.x);
                    fontStrReqPos.x = (float)fontStrReqPos.cx;
                }
                if (fontStrReqPos.y < (float)fontStrReqPos.cy) {
                    clip_t = (float)(fontStrReqPos.cy - fontStrReqPos.y);
                    fontStrReqPos.y = (float)fontStrReqPos.cy;
                }
                if (fontStrReqPos.r > (float)(fontStrReqPos.cx + fontStrReqPos.cw)) {
                    clip_r = fontStrReqPos.r - (float)(fontStrReqPos.cx + fontStrReqPos.cw);
                    fontStrReqPos.r = (float)(fontStrReqPos.cx + fontStrReqPos.cw);
                }
                if (fontStrReqPos.b > (float)(fontStrReqPos.cy + fontStrReqPos.ch)) {
                    clip_b = fontStrReqPos.b - (float)(fontStrReqPos.cy + fontStrReqPos.ch);
                    fontStrReqPos.b = (float)(fontStrReqPos.cy + fontStrReqPos.ch);
                }
                // Font 0's atlas is texture 199, font 1's is 200, and so on.
                int tex_no = 199 + fontStrReqPos.font_idx;
                this.req_tno[idx] = tex_no;
                // The bottom edge is extended by half a pixel; the same half pixel is added to the
                // UV below.
                this.set_vert(this.req_vert[idx], fontStrReqPos.x, fontStrReqPos.y, fontStrReqPos.r, fontStrReqPos.y, fontStrReqPos.r, fontStrReqPos.b + half, fontStrReqPos.x, fontStrReqPos.b + half);
                // A flipped glyph is stored rotated in the atlas, so screen x maps to atlas v and
                // screen y to atlas u. That is why the pixel cuts are divided by the opposite
                // texture dimension here.
                if (characterInfo.flipped) {
                    half /= (float)this.tex_tbl[tex_no].width;
                    if (clip_l != 0f) {
                        clip_l /= (float)this.tex_tbl[tex_no].height;
                    }
                    if (clip_t != 0f) {
                        clip_t /= (float)this.tex_tbl[tex_no].width;
                    }
                    if (clip_r != 0f) {
                        clip_r /= (float)this.tex_tbl[tex_no].height;
                    }
                    if (clip_b != 0f) {
                        clip_b /= (float)this.tex_tbl[tex_no].width;
                    }
                    this.req_uv[idx][0] = new Vector2(uv.x + uv.width - clip_t, uv.y - clip_l);
                    this.req_uv[idx][1] = new Vector2(uv.x + uv.width - clip_t, uv.y + uv.height + clip_r);
                    this.req_uv[idx][2] = new Vector2(uv.x - half + clip_b, uv.y + uv.height + clip_r);
                    this.req_uv[idx][3] = new Vector2(uv.x - half + clip_b, uv.y - clip_l);
                } else {
                    // Unflipped: the quad's top takes uv.y + uv.height because v grows upward, and
                    // pixel cuts become UV units by dividing by the matching texture side.
                    half /= (float)this.tex_tbl[tex_no].height;
                    if (clip_l != 0f) {
                        clip_l /= (float)this.tex_tbl[tex_no].width;
                    }
                    if (clip_t != 0f) {
                        clip_t /= (float)this.tex_tbl[tex_no].height;
                    }
                    if (clip_r != 0f) {
                        clip_r /= (float)this.tex_tbl[tex_no].width;
                    }
                    if (clip_b != 0f) {
                        clip_b /= (float)this.tex_tbl[tex_no].height;
                    }
                    this.req_uv[idx][0] = new Vector2(uv.x + clip_l, uv.y + uv.height + clip_t);
                    this.req_uv[idx][1] = new Vector2(uv.x + uv.width - clip_r, uv.y + uv.height + clip_t);
                    this.req_uv[idx][2] = new Vector2(uv.x + uv.width - clip_r, uv.y + half - clip_b);
                    this.req_uv[idx][3] = new Vector2(uv.x + clip_l, uv.y + half - clip_b);
                }
                for (int i = 0; i < 4; i++) {
                    this.req_col[idx][i] = fontStrReqPos.col;
                }
                this.req_vcnt[idx] = 4;
                // Glyph slots are always marked textured with bit 1.
                this.req_flg[idx] = (fontStrReqPos.flg | 1);
            }
        }
        this.font_str_req_dict.Clear();
    }
    private void g3d_init() {
    }
    /// <summary>
    /// The viewport is normalised by the main camera's pixel size. Depth and culling mask come from
    /// cam_layer, so this camera draws only its own layer, in layer order. The orthographic size is
    /// 3 up to a height/width ratio of 2/3 and grows above it: 640x480 gives 3 + 3 × 0.0833 = 3.25.
    /// </summary>
    private void g3d_camera_init(float x, float y, float w, float h, float near, float far) {
        float aspect = (float)this.screen_height / (float)this.screen_width;
        float base_aspect = 0.6666667f;
        this.gcam.GetComponent<Camera>().depth = (float)this.cam_layer;
        this.gcam.GetComponent<Camera>().cullingMask = 1 << this.cam_layer;
        this.gcam.GetComponent<Camera>().rect = new Rect(x / (float)this.camera.pixelWidth, y / (float)this.camera.pixelHeight, w / (float)this.camera.pixelWidth, h / (float)this.camera.pixelHeight);
        this.gcam.GetComponent<Camera>().orthographic = true;
        if (aspect > base_aspect) {
            this.gcam.GetComponent<Camera>().orthographicSize = 3f + 3f * (aspect - base_aspect);
        } else {
            this.gcam.GetComponent<Camera>().orthographicSize = 3f;
        }
        this.gcam.GetComponent<Camera>().near = near;
        this.gcam.GetComponent<Camera>().far = far;
        this.gcam.GetComponent<Camera>().transform.position = new Vector3(0f, 0f, 0f);
        this.gcam.GetComponent<Camera>().transform.rotation = Quaternion.identity;
    }
    /// <summary>
    /// Chooses the camera and 2D object for cam_layer and turns a top-left origin into Unity's
    /// bottom-left one. Example: screen_height 320, y 20 and h 100 give y 200. The rectangle is
    /// then scaled by view_scale and offset by view_x and view_y.
    /// </summary>
    private void g3d_req_init(float x, float y, float w, float h, float near, float far) {
        this.gcam = this.gcam_tbl[this.cam_layer];
        this.gobj2d = this.gobj2d_tbl[this.cam_layer];
        y = (float)this.screen_height - (y + h);
        this.g3d_camera_init(this.view_x + x * this.view_scale, this.view_y + y * this.view_scale, w * this.view_scale, h * this.view_scale, near, far);
        this.gcam.SetActiveRecursively(true);
        this.gobj2d.SetActiveRecursively(true);
    }
    private void set_vert(Vector3[] vert, float x0, float y0, float z0, float x1, float y1, float z1, float x2, float y2, float z2, float x3, float y3, float z3) {
        vert[0] = new Vector3(x0, y0, z0);
        vert[1] = new Vector3(x1, y1, z1);
        vert[2] = new Vector3(x2, y2, z2);
        vert[3] = new Vector3(x3, y3, z3);
    }
    /// <summary>
    /// World-space quad with no clipping, going straight into the next slot.
    /// </summary>
    private void fillRect(Vector3 ver0, Vector3 ver1, Vector3 ver2, Vector3 ver3, int flg, Color col0, Color col1, Color col2, Color col3) {
        this.set_vert(this.req_vert[this.req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, ver3.x, ver3.y, ver3.z);
        this.req_col[this.req_cnt][0] = col0;
        this.req_col[this.req_cnt][1] = col1;
        this.req_col[this.req_cnt][2] = col2;
        this.req_col[this.req_cnt][3] = col3;
        this.req_vcnt[this.req_cnt] = 4;
        this.req_flg[this.req_cnt] = (flg | 0);
        this.req_cnt++;
    }
    /// <summary>
    /// World-space triangle; the fourth vertex is zeroed and the vertex count set to 3.
    /// </summary>
    private void fillTriangle(Vector3 ver0, Vector3 ver1, Vector3 ver2, int flg, Color col0, Color col1, Color col2) {
        this.set_vert(this.req_vert[this.req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, 0f, 0f, 0f);
        this.req_col[this.req_cnt][0] = col0;
        this.req_col[this.req_cnt][1] = col1;
        this.req_col[this.req_cnt][2] = col2;
        this.req_vcnt[this.req_cnt] = 3;
        this.req_flg[this.req_cnt] = (flg | 0);
        this.req_cnt++;
    }
    /// <summary>
    /// Projects both endpoints to screen pixels and builds the same rotated quad as the 2D
    /// drawLine, here lengthened by 1 rather than 1.4. It then maps the corners back to world
    /// space, so the line keeps a fixed pixel thickness at any depth. The start corners take col0
    /// and the end corners col1.
    /// </summary>
    private void drawLine(Vector3 ver0, Vector3 ver1, Color col0, Color col1, float h) {
        ver0 = this.gcam.GetComponent<Camera>().WorldToViewportPoint(ver0);
        ver1 = this.gcam.GetComponent<Camera>().WorldToViewportPoint(ver1);
        float sx0 = ver0.x * (float)this.screen_width;
        float sy0 = (1f - ver0.y) * (float)this.screen_height;
        float sx1 = ver1.x * (float)this.screen_width;
        float sy1 = (1f - ver1.y) * (float)this.screen_height;
        sx0 -= 0.5f;
        sx1 -= 0.5f;
        sy0 -= h / 2f;
        sy1 -= h / 2f;
        float len = (float)System.Math.Sqrt((double)((sx1 - sx0) * (sx1 - sx0) + (sy1 - sy0) * (sy1 - sy0))) + 1f;
        float right = sx0 + len;
        float bottom = sy0 + h;
        float angle = (float)(System.Math.Atan2((double)(sy0 - sy1), (double)(sx1 - sx0)) / 0.017453292519943295);
        this.set_vert(this.req_vert[this.req_cnt], sx0, sy0, right, sy0, right, bottom, sx0, bottom);
        if (angle != 0f) {
            this.roll_vert(this.req_vert[this.req_cnt], angle, sx0 + 0.5f, sy0 + h / 2f);
        }
        // ver0 and ver1 now hold viewport points whose z is the depth from WorldToViewportPoint;
        // passing it back puts the start corners (0, 3) at the start's depth and the end corners
        // (1, 2) at the end's.
        this.req_vert[this.req_cnt][0] = this.gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(this.req_vert[this.req_cnt][0].x / (float)this.screen_width, 1f - this.req_vert[this.req_cnt][0].y / (float)this.screen_height, ver0.z));
        this.req_vert[this.req_cnt][1] = this.gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(this.req_vert[this.req_cnt][1].x / (float)this.screen_width, 1f - this.req_vert[this.req_cnt][1].y / (float)this.screen_height, ver1.z));
        this.req_vert[this.req_cnt][2] = this.gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(this.req_vert[this.req_cnt][2].x / (float)this.screen_width, 1f - this.req_vert[this.req_cnt][2].y / (float)this.screen_height, ver1.z));
        this.req_vert[this.req_cnt][3] = this.gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(this.req_vert[this.req_cnt][3].x / (float)this.screen_width, 1f - this.req_vert[this.req_cnt][3].y / (float)this.screen_height, ver0.z));
        this.req_col[this.req_cnt][0] = (this.req_col[this.req_cnt][3] = col0);
        this.req_col[this.req_cnt][1] = (this.req_col[this.req_cnt][2] = col1);
        this.req_vcnt[this.req_cnt] = 4;
        this.req_flg[this.req_cnt] = 0;
        this.req_cnt++;
    }
    /// <summary>
    /// Moves the object and all its descendants onto cam_layer so that only that layer's camera
    /// draws them. Every material gets renderQueue g3d_req_cnt, which is then advanced, so objects
    /// requested later are drawn after earlier ones. A null object is ignored and does not advance
    /// the counter.
    /// </summary>
    private void g3d_req(GameObject gobj) {
        if (gobj != null) {
            gobj.layer = this.cam_layer;
            Transform[] transforms = gobj.GetComponentsInChildren<Transform>();
            int count = transforms.Length;
            for (int i = 0; i < count; i++) {
                transforms[i].gameObject.layer = this.cam_layer;
            }
            Renderer[] renderers = gobj.GetComponentsInChildren<Renderer>();
            count = renderers.Length;
            for (int i = 0; i < count; i++) {
                for (int j = 0; j < renderers[i].materials.Length; j++) {
                    renderers[i].materials[j].renderQueue = this.g3d_req_cnt;
                }
            }
            this.g3d_req_cnt++;
        }
    }
    /// <summary>
    /// Moves the object tree to layer 20 and sets renderQueue 200 on all its materials, without
    /// lowering g3d_req_cnt; a null object is ignored.
    /// </summary>
    private void g3d_del_req(GameObject gobj) {
        if (gobj != null) {
            gobj.layer = 20;
            Transform[] transforms = gobj.GetComponentsInChildren<Transform>();
            int count = transforms.Length;
            for (int i = 0; i < count; i++) {
                transforms[i].gameObject.layer = 20;
            }
            Renderer[] renderers = gobj.GetComponentsInChildren<Renderer>();
            count = renderers.Length;
            for (int i = 0; i < count; i++) {
                for (int j = 0; j < renderers[i].materials.Length; j++) {
                    renderers[i].materials[j].renderQueue = 200;
                }
            }
        }
    }
    /// <summary>
    /// Forwards to g3d_col_set_chr_sub with -1 and an empty string as its last two arguments.
    /// </summary>
    private void g3d_col_set_chr(GameLib app, int chr_idx, float r, float g, float b, float a, int max_ofs) {
        this.g3d_col_set_chr_sub(app, chr_idx, r, g, b, a, max_ofs, -1, string.Empty);
    }
}
