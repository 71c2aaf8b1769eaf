#!/usr/bin/env python3
# Writes stubs/Store/ (the book store stand-in's content) from src/Resources/GAML/greyhill.json and the small
# saltmarsh book below. Run from the repo root: python3 stubs/make_store.py
import json, os, struct, zlib, zipfile, io, shutil

ROOT = os.getcwd()
STORE = os.path.join(ROOT, 'stubs', 'Store')
SUFFIX = '_standalonelinux'  # AssetBundleMain.generic_suffix for TinConfigs' platform (Linux)
STAMP = (2020, 1, 1, 0, 0, 0)

def crypt(text):
    # BBSystemHelper.Crypt / Tin.Data.CryptBitwise(…, 129): the book file's on-disk form
    return ''.join(chr(ord(c) ^ 129) for c in text)

def png(w, h, rgb):
    raw = b''.join(b'\x00' + bytes(rgb) * w for _ in range(h))
    def chunk(t, d):
        return struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d) & 0xffffffff)
    return b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 2, 0, 0, 0)) + chunk(b'IDAT', zlib.compress(raw)) + chunk(b'IEND', b'')

def zipped(files):
    buf = io.BytesIO()
    with zipfile.ZipFile(buf, 'w', zipfile.ZIP_DEFLATED) as z:
        for name, data in files:
            info = zipfile.ZipInfo(name, STAMP)
            info.compress_type = zipfile.ZIP_DEFLATED
            z.writestr(info, data)
    return buf.getvalue()

def write(path, data):
    path = os.path.join(STORE, path)
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, 'wb') as f:
        f.write(data if isinstance(data, bytes) else data.encode('utf-8'))

def text(v): return {"type": "text", "value": v}
def link(label, to, *required): 
    l = {"type": "section", "link": label, "sectionID": to}
    if required: l["conditions"] = [{"required": [r]} for r in required]
    return l
PARA = {"type": "parabreak"}

saltmarsh = {
 "map": {"1": "1", "2": "2", "3": "3", "4": "4", "5": "5"},
 "engineConfig": {"stamina gameID": "Stamina", "luck gameID": "Luck"},
 "editor": {},
 "meta": [
  {"gameID": "Skill", "type": "stat", "name": "Skill"},
  {"gameID": "Stamina", "type": "lifeStat", "name": "Stamina"},
  {"gameID": "Luck", "type": "stat", "name": "Luck"},
  {"gameID": "Gold", "type": "currency", "name": "Gold Pieces"},
  {"gameID": "Letter", "type": "misc", "name": "Sealed Letter"}
 ],
 "section_1": [
  {"type": "pickup", "value": {"gameID": "Gold", "qty": "3"}},
  {"type": "pickup", "value": {"gameID": "Letter", "qty": "1"}},
  text("The ferry over the Saltmarsh runs only at low tide. You have walked all night to reach the landing with a sealed letter for the keeper of the lighthouse on the far shore, and three gold pieces to see you there."),
  PARA,
  text("Before the tide turns, take stock of yourself. "),
  {"type": "statRoll", "link": "Roll for Luck", "statID": "Luck", "dice": 1, "base": 6, "gameID": "rollLuck"},
  PARA,
  text("To wait for the ferryman, "), link("turn to 2", 2, "rollLuck"),
  text(". To wade out across the mudflats on your own, "), link("turn to 3", 3, "rollLuck"), text(".")
 ],
 "section_2": [
  {"type": "drop", "value": {"gameID": "Gold", "qty": "2"}},
  text("The ferryman asks two gold pieces and says nothing more. He poles you over the grey water while gulls wheel above the reeds. Pay him and "),
  link("turn to 4", 4), text(".")
 ],
 "section_3": [
  text("The mud sucks at your boots and the channels fill faster than you expected. "),
  {"type": "luck", "link": "Test your Luck", "statID": "Luck", "dice": 2, "gameID": "tideLuck"},
  text(". If you are lucky, "), link("turn to 4", 4, "tideLuckPASS"),
  text(". If you are unlucky, "), link("turn to 5", 5, "tideLuckFAIL"), text(".")
 ],
 "section_4": [
  {"type": "drop", "value": {"gameID": "Letter", "qty": "1"}},
  text("The keeper breaks the seal, reads the letter by the light of her great lamp and smiles for the first time in a year. Her brother is coming home."),
  PARA,
  link("Your errand is done.", -2)
 ],
 "section_5": [
  text("The tide comes in over the flats faster than you can run, and the Saltmarsh keeps its toll."),
  PARA,
  link("Your adventure ends here.", -1)
 ]
}

inventory = {
 "m_Script": "InventoryLayout",
 "Stats": [
  {"inventoryKey": "Skill", "inventoryConfig": "stat skill", "Type": "Skill"},
  {"inventoryKey": "Stamina", "maxKey": "max_Stamina", "inventoryConfig": "stat stamina", "Type": "Stamina"},
  {"inventoryKey": "Luck", "inventoryConfig": "stat luck", "Type": "Luck"}
 ],
 "InventoryGroups": [
  {"configTitle": "Equipment", "categories": ["melee"], "Equippable": True, "ShowWhenEmpty": True},
  {"configTitle": "Backpack", "categories": ["misc"], "ShowWhenEmpty": True},
  {"configTitle": "Provisions", "categories": ["healing"], "ActivatableItems": True, "ShowWhenEmpty": True},
  {"configTitle": "Gold", "categories": ["currency"], "ShowWhenEmpty": True}
 ],
 "LeftoverGroup": {"configTitle": "Other", "categories": ["stat", "lifeStat", "roll", "trade", "characterName"]}
}

def stat(key, kind): return {"inventoryKey": key, "labelKey": key, "statType": kind}
stats = {
 "m_Script": "CloudBookStats",
 "combatStats": [stat("Skill", "Skill"), stat("Stamina", "Stamina")],
 "inventoryStats": [stat("Skill", "Skill"), stat("Stamina", "Stamina"), stat("Luck", "Luck")],
 "priorityStat": stat("Stamina", "Stamina"),
 "inventoryLeftItems": [{"labelKey": "Equipment", "categories": ["melee"], "showsWhenEmpty": True}],
 "inventoryRightItems": [{"labelKey": "Backpack", "categories": ["misc", "healing", "currency"], "showsWhenEmpty": True}]
}

greyhill = open(os.path.join(ROOT, 'src', 'Resources', 'GAML', 'greyhill.json'), encoding='utf-8').read()

def achievement(bid, item):
    return {"id": item, "gpgId": "CgkI%s_%s" % (bid, item.lower()), "gameCenterId": "%s.%s" % (bid, item.lower()), "SteamID": "%s_%s" % (bid.upper(), item.upper())}

rulebook = open(os.path.join(ROOT, 'src', 'Resources', 'GAML', 'ffhub.rulebook.json'), encoding='utf-8').read()

books = [
 # id, title, book json, flags, product id, blurb, book file on the store (plain|zip|None), image bundle,
 # the bundle's config names its BookFile, achievements
 ("greyhill", "The Lamp of Greyhill", greyhill, "FreeBook", "", "Kindle the lamp beneath the hill before the wolves return.", "plain", True, True,
  [achievement("greyhill", "SilverKey"), achievement("greyhill", "Lantern")]),
 ("saltmarsh", "The Saltmarsh Toll", json.dumps(saltmarsh, indent=1), "None", "bookstore.saltmarsh", "Carry a sealed letter across the marsh before the tide turns.", "zip", False, True, []),
 # the rules book reads its text from Resources GAML/<bookName> (so a language's own copy is found): no BookFile, no book file
 ("ffhub.rulebook", "How to Read an Adventure", rulebook, "FreeBook", "", "The rules of the game, in four short sections.", None, False, False, []),
]

shutil.rmtree(STORE, ignore_errors=True)
permissions = {}
for bid, title, book, flags, product, blurb, served, images, bookfile, achievements in books:
    permissions[bid] = 1
    bundles = []
    if images:
        bundles = [{"BundleID": bid + "_plates", "Title": "Plates"}]
        write("bundles/%s/%s_plates%s" % (bid, bid, SUFFIX), zipped([
            ("%s_gate.png" % bid, png(4, 3, (120, 110, 90))),
            ("%s_vault.png" % bid, png(4, 3, (60, 50, 40)))]))
    config = {
        "m_Script": "MercuryCloudBook",
        "Title": title, "ID": bid, "saveID": bid,
        "Manifest": "1_%s_book" % bid,
        "BookFile": "%s_book" % bid,
        "Flags": flags, "StartingSection": 1, "Version": 1,
        # the library sorts by number, and a lost game book plays "lose" only when numbered: the rules book is not
        "FFClassicsNumber": {"greyhill": 1, "saltmarsh": 2}.get(bid, 0),
        "Blurb": blurb,
        "Credits": {"Author": "The Project Team"},
        "ImageGroups": [{"BundleID": b["BundleID"], "Title": b["Title"]} for b in bundles],
        "Bundles": bundles,
        "Spacers": [],
        "OtherAssets": {},
        "_InventoryLayout": "%s_inventory" % bid,
        "Stats": "%s_stats" % bid,
        "Achievements": achievements,
        "GooglePlayProductID": product, "AppleProductID": product
    }
    if not bookfile:
        del config["BookFile"]
    if bid == "greyhill":
        config["Map"] = "Prefabs/Map/greyhill"
    write("bundles/%s/%s_bundle%s" % (bid, bid, SUFFIX), zipped([("%s_config.asset" % bid, json.dumps(config, indent=1))]
        + ([("%s_book.json" % bid, book)] if bookfile else []) + [
        ("%s_inventory.asset" % bid, json.dumps(inventory, indent=1)),
        ("%s_stats.asset" % bid, json.dumps(stats, indent=1))]))
    # the store's book file is a later edition than the bundle's copy, kept as Book.cs reads it from disk (Crypt)
    name = "2_%s_book" % bid
    if served:
        write("books/%s/manifest.txt" % bid, name)
    if served == "plain":
        write("books/%s/%s" % (bid, name), crypt(book))
    elif served == "zip":
        write("books/%s/%s.zip" % (bid, name), zipped([("%s_book.txt" % bid, crypt(book).encode('utf-8'))]))

for listname in ("public", "debug"):
    write("bundles/manifests/%s_40" % listname, json.dumps(permissions, indent=1))
write("bundles/devices_debug.json", "")
