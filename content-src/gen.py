#!/usr/bin/env python3
"""Generate the placeholder content sources and the ready-made binaries for Dungeon Adventure.

  python3 gen.py

writes
  gen/...                       sources for Content.mgcb (BMP textures, silent WAVs, curve XML, sword OBJ);
                                not committed, rebuilt by this script
  ../Content/SpriteSheet_*.xnb  the two sprite sheets (custom type, written here, not by mgcb)
  ../Content/Audio/*.xgs/xsb/xwb  placeholder XACT project (make_xact.py)
  ../Content/maps/prefab1.map   the fallback level map (Level.LoadPrefabMap / LoadMap)

All art is placeholder: flat shapes, silent sounds. Paths are relative to this file's folder.
"""
import math, os, struct, subprocess, sys

HERE = os.path.dirname(os.path.abspath(__file__))
GEN = os.path.join(HERE, "gen")
CONTENT = os.path.join(HERE, "..", "Content")


def out(path, data, root=GEN):
    path = os.path.join(root, *path.split("/"))
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb") as f:
        f.write(data)


# ---------------------------------------------------------------- textures (32-bit BMP with alpha)
def bmp(w, h, pix):
    """pix(x, y) -> (r, g, b, a). BITMAPV4HEADER with BI_BITFIELDS so the alpha channel is kept."""
    rows = []
    for y in range(h - 1, -1, -1):                       # bottom-up
        rows.append(b"".join(struct.pack("<4B", b, g, r, a) for r, g, b, a in (pix(x, y) for x in range(w))))
    data = b"".join(rows)
    hdr = struct.pack("<IiiHHIIiiII", 108, w, h, 1, 32, 3, len(data), 2835, 2835, 0, 0)
    hdr += struct.pack("<4I", 0x00FF0000, 0x0000FF00, 0x000000FF, 0xFF000000) + b"sRGB" + bytes(48)
    return b"BM" + struct.pack("<IHHI", 14 + len(hdr) + len(data), 0, 0, 14 + len(hdr)) + hdr + data


WHITE, GREY, CLEAR = (255, 255, 255, 255), (200, 200, 200, 255), (0, 0, 0, 0)


def flat(c):
    return lambda x, y: c


def boxed(w, h, fill=(40, 40, 48, 255), edge=(160, 160, 170, 255)):
    return lambda x, y: edge if x in (0, w - 1) or y in (0, h - 1) else fill


def disc(w, c):
    r = w / 2.0
    return lambda x, y: c if (x + .5 - r) ** 2 + (y + .5 - r) ** 2 <= (r - 1) ** 2 else CLEAR


def tri_up(w):      # apex at the top centre
    return lambda x, y: WHITE if abs(x + .5 - w / 2.0) <= (y + 1) / 2.0 else CLEAR


def tri_right(w):   # apex at the right middle
    return lambda x, y: WHITE if abs(y + .5 - w / 2.0) <= (w - x) / 2.0 else CLEAR


def cross(w):
    return lambda x, y: WHITE if abs(x - y) <= 4 or abs(x + y - (w - 1)) <= 4 else CLEAR


def vignette(w):
    def p(x, y):
        d = math.hypot((x + .5) / w - .5, (y + .5) / w - .5) / math.hypot(.5, .5)
        return (0, 0, 0, int(255 * min(1.0, max(0.0, (d - .45) / .55)) ** 1.5))
    return p


def gradient(h):
    return lambda x, y: (int(60 - 45 * y / (h - 1)), int(60 - 45 * y / (h - 1)), int(80 - 55 * y / (h - 1)), 255)


XBOX = {"ButtonA": (60, 170, 60, 255), "ButtonB": (200, 50, 50, 255), "ButtonX": (50, 90, 210, 255),
        "ButtonY": (220, 200, 40, 255)}
TEXTURES = [  # content name, width, height, pixel function
    ("blank", 1, 1, flat(WHITE)),                        # stretched and tinted by the code
    ("pixel", 1, 1, flat(WHITE)),
    ("vignette", 64, 64, vignette(64)),
    ("gradient", 4, 64, gradient(64)),
    ("background_u", 128, 128, flat(GREY)),
    ("arrow", 64, 64, tri_up(64)),
    ("arrow2", 32, 32, tri_up(32)),
    ("arrow3", 32, 32, tri_right(32)),
    ("x_64x64", 64, 64, cross(64)),
    ("con_front_ortho", 480, 240, boxed(480, 240)),
    ("con_top_ortho", 480, 120, boxed(480, 120)),
    ("keyboard1_prompts1_1", 480, 270, boxed(480, 270)),
    ("keyboard1_prompts2_1", 480, 270, boxed(480, 270)),
    ("keyboard1_prompts1_2", 8, 8, flat(CLEAR)),         # overlays drawn over the pages above
    ("keyboard1_prompts2_2", 8, 8, flat(CLEAR)),
    ("games/agot", 160, 224, boxed(160, 224)),
    ("games/at", 160, 224, boxed(160, 224)),
    ("games/gf", 160, 224, boxed(160, 224)),
    ("sprites/player", 16, 16, disc(16, GREY)),
] + [("sprites/%03d" % i, 16, 16, disc(16, GREY)) for i in range(1, 13)] \
  + [("AwardComponent/xbar_4_" + s, 320, 64, boxed(320, 64)) for s in ("p1", "p2", "p3", "p4", "lock")] \
  + [("xboxController" + n, 64, 64, disc(64, XBOX.get(n, (150, 150, 150, 255)))) for n in (
      "ButtonA", "ButtonB", "ButtonX", "ButtonY", "DPad", "LeftThumbstick", "Back", "ButtonGuide", "LeftShoulder",
      "LeftTrigger", "RightShoulder", "RightThumbstick", "RightTrigger", "Start")]

# ---------------------------------------------------------------- sounds: short silent 44.1 kHz mono 16-bit WAV
SOUNDS = ["Audio/" + n for n in (
    "attack1", "attack2", "attack3", "attack4", "attack5", "attack6", "attack7", "death", "equip_weapon_armor",
    "hurt1", "hurt2", "hurt3", "inventory", "menu_move", "menu_select", "pickup", "potion", "ring", "scroll",
    "stairs", "miss2", "miss3", "miss4", "levelup", "menu_select_alt1", "text_print", "eat")] \
    + ["AwardComponent/SFX_award_unlocked"]


def wav(seconds=0.1, rate=44100):
    data = bytes(int(rate * seconds) * 2)
    return (b"RIFF" + struct.pack("<I", 36 + len(data)) + b"WAVEfmt " +
            struct.pack("<IHHIIHH", 16, 1, 1, rate, rate * 2, 2, 16) + b"data" + struct.pack("<I", len(data)) + data)


# ---------------------------------------------------------------- curve (XmlImporter -> Curve), scale 0 -> 1 with a small overshoot
CURVE = """<?xml version="1.0" encoding="utf-8"?>
<XnaContent>
  <Asset Type="Microsoft.Xna.Framework.Curve">
    <PreLoop>Constant</PreLoop>
    <PostLoop>Constant</PostLoop>
    <Keys>0 0 0 0 Smooth 0.7 1.15 0 0 Smooth 1 1 0 0 Smooth</Keys>
  </Asset>
</XnaContent>
"""

# ---------------------------------------------------------------- sword model: a thin box (blade) along +Y
def sword_obj():
    x, y0, y1, z = 0.05, 0.0, 1.0, 0.02
    v = [(sx * x, sy, sz * z) for sy in (y0, y1) for sx in (-1, 1) for sz in (-1, 1)]
    faces = [(1, 2, 4, 3), (5, 7, 8, 6), (1, 5, 6, 2), (3, 4, 8, 7), (1, 3, 7, 5), (2, 6, 8, 4)]
    s = "".join("v %g %g %g\n" % p for p in v)
    s += "".join("f %d %d %d\nf %d %d %d\n" % (a, b, c, a, c, d) for a, b, c, d in faces)
    return s.encode()


# ---------------------------------------------------------------- sprite sheets (custom XNB, see stubs/SpriteSheet.cs)
SPRITES = (["empty", "floor", "horizontal_wall", "vertical_wall"]
           + ["floor%d" % i for i in range(1, 5)] + ["horizontal_wall%d" % i for i in range(1, 5)]
           + ["vertical_wall%d" % i for i in range(1, 5)]
           + ["door", "passage", "stair", "player", "weapon", "armor", "potion", "ring", "scroll", "gold", "food"]
           + ["skeleton%d" % i for i in range(1, 8)]
           # monsters: the lower-case name of every MonsterType value (Level.GetMonsterName)
           + [chr(c) for c in range(ord("a"), ord("z") + 1)])
CELL, COLS = 16, 8


def sprite_shape(name):
    """(x, y) -> grey level, 0 for none. Flat grey shapes, told apart by outline only (tinted by the game).
    Light parts are > 128 so the monochrome pass keeps them white; 0 (pure black) is masked transparent."""
    L, D = 230, 60
    inside = lambda a, b: lambda x, y: a <= x < b and a <= y < b
    if name == "empty":
        return lambda x, y: 0
    if name.rstrip("1234") in ("horizontal_wall", "vertical_wall"):
        return lambda x, y: L                                     # solid block
    if name.rstrip("1234") == "floor":
        return lambda x, y: L if inside(7, 9)(x, y) else 0        # small dot
    if name == "passage":
        return lambda x, y: L if inside(4, 12)(x, y) else 0
    if name == "door":
        return lambda x, y: L if not inside(2, 14)(x, y) else 0   # hollow frame
    if name == "stair":                                           # dark steps on light: the mono pass inverts it
        return lambda x, y: D if y % 4 == 3 and x >= 15 - y else L
    if name.startswith("skeleton"):
        return lambda x, y: L if 3 <= x <= 12 and (x == y or x == 15 - y) else 0
    if len(name) == 1:                                            # monsters: a disc
        return lambda x, y: L if (x - 7.5) ** 2 + (y - 7.5) ** 2 <= 42 else 0
    return lambda x, y: L if inside(3, 13)(x, y) else 0          # player and items: a square


def uleb(n):
    b = b""
    while True:
        if n < 0x80:
            return b + bytes([n])
        b += bytes([n & 0x7F | 0x80])
        n >>= 7


def xstr(s):
    s = s.encode("utf-8")
    return uleb(len(s)) + s


def sprite_sheet():
    rows = (len(SPRITES) + COLS - 1) // COLS
    w, h = COLS * CELL, rows * CELL
    px = bytearray(w * h * 4)                            # black = transparent after Level's masking
    entries = b""
    for i, name in enumerate(SPRITES):
        cx, cy = i % COLS * CELL, i // COLS * CELL
        shape = sprite_shape(name)
        for y in range(CELL):
            for x in range(CELL):
                c = shape(x, y)
                if c:
                    px[((cy + y) * w + cx + x) * 4:((cy + y) * w + cx + x) * 4 + 4] = bytes((c, c, c, 255))
        entries += xstr(name) + struct.pack("<4i", cx, cy, CELL, CELL)
    body = uleb(2) + xstr("SpriteSheetRuntime.SpriteSheetReader, DungeonAdventure") + struct.pack("<i", 0)
    body += xstr("Microsoft.Xna.Framework.Content.Texture2DReader") + struct.pack("<i", 0)
    body += uleb(0)                                      # shared resources
    body += uleb(1)                                      # primary object: SpriteSheetReader
    body += uleb(2) + struct.pack("<5i", 0, w, h, 1, len(px)) + bytes(px)   # Texture2D (SurfaceFormat.Color)
    body += struct.pack("<i", len(SPRITES)) + entries
    return b"XNBd" + bytes((5, 0)) + struct.pack("<I", 10 + len(body)) + body


# ---------------------------------------------------------------- prefab map (binary, read by Level.LoadMap)
TILE = {"Empty": 0, "Floor": 1, "HorizontalWall": 2, "VerticalWall": 3, "Door": 4, "Passage": 5}   # TileType values


def prefab_map():
    """Two rooms joined by a passage through a door in each."""
    rooms = [(4, 4, 14, 9), (30, 6, 16, 11)]             # x, y, w, h (walls included)
    tiles = {}
    for rx, ry, rw, rh in rooms:
        for x in range(rx, rx + rw):
            for y in range(ry, ry + rh):
                t = "HorizontalWall" if y in (ry, ry + rh - 1) else "VerticalWall" if x in (rx, rx + rw - 1) else "Floor"
                tiles[(x, y)] = t
    d1, d2 = (17, 8), (30, 10)                           # right wall of room 1, left wall of room 2
    tiles[d1] = tiles[d2] = "Door"
    passages = [(x, 8) for x in range(18, 24)] + [(23, y) for y in range(9, 11)] + [(x, 10) for x in range(24, 30)]
    for p in passages:
        tiles[p] = "Passage"
    b = struct.pack("<i", len(tiles)) + b"".join(struct.pack("<iiB", x, y, TILE[t]) for (x, y), t in sorted(tiles.items()))
    b += struct.pack("<i", len(rooms)) + b"".join(struct.pack("<4i", *r) for r in rooms)
    b += struct.pack("<i", len(passages)) + b"".join(struct.pack("<2i", *p) for p in passages)
    doors = [(d1, rooms[0], (1, 0)), (d2, rooms[1], (-1, 0))]
    b += struct.pack("<i", len(doors)) + b"".join(struct.pack("<8i", *p, *r, *d) for p, r, d in doors)
    return b


def main():
    for name, w, h, f in TEXTURES:
        out(name + ".bmp", bmp(w, h, f))
    for name in SOUNDS:
        out(name + ".wav", wav())
    out("AwardComponent/awardCurve.xml", CURVE.encode())
    out("Sword.obj", sword_obj())
    sheet = sprite_sheet()
    out("SpriteSheet_lowbitSprites.xnb", sheet, CONTENT)
    out("SpriteSheet_monoSprites.xnb", sheet, CONTENT)
    out("maps/prefab1.map", prefab_map(), CONTENT)
    subprocess.check_call([sys.executable, os.path.join(HERE, "make_xact.py"), os.path.join(CONTENT, "Audio")])


if __name__ == "__main__":
    main()
