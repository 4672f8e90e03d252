#!/bin/sh
# Makes the server stand-in's data (data/dlclist and the bundles in data/Desktop/) from the built-in songs: two small packs of
# two songs each, in the stand-in AssetBundle format (a zip of named assets, see stubs/UnityEngine/AssetBundle.cs).
# Bundles: <pack>/base (packInfo, CoverFront, CoverBack), <pack>/<song>/info (info), <pack>/<song>/content (score, melody,
# backing), <pack>/<song>/preview (preview). Needs sox (with Ogg Vorbis) and zip.
set -e
cd "$(dirname "$0")"
songs=../../src/Resources/Songs/Main
out=data/Desktop
work=$(mktemp -d)
trap 'rm -rf "$work"' EXIT
rm -rf data/Desktop data/dlclist && mkdir -p "$out"
# a 1x1 PNG (the stand-in keeps only the size: covers are blank)
echo iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg== | base64 -d > "$work/cover.png"
stamp=2026-01-01T00:00:00
ids=""

bundle() { # bundle ID FILE...: zips the files (stored under their own names) as data/Desktop/ID
	bid=$1; shift
	mkdir -p "$(dirname "$out/$bid")"
	zip -q -j -X "$work/b.zip" "$@" && mv "$work/b.zip" "$out/$bid"
	ids="$ids $bid"
}

pack() { # pack ID ENGLISH PORTUGUESE SONG SONG
	id=$1
	printf '{"Id":"%s","Name":"%s","LocalizedNames":{"en-GB":"%s","pt-PT":"%s"},"Date":"%s","MinGameVersion":35501,"ShowTitle":true}\n' \
		"$id" "$2" "$2" "$3" "$stamp" > "$work/packInfo.json"
	cp "$work/cover.png" "$work/CoverFront.png"; cp "$work/cover.png" "$work/CoverBack.png"
	bundle "$id/base" "$work/packInfo.json" "$work/CoverFront.png" "$work/CoverBack.png"
	shift 3
	for song in "$@"; do
		sed 's|<level>.*</level>|<level>1</level>|' "$songs/$song/info.xml" > "$work/info.xml"
		bundle "$id/$song/info" "$work/info.xml"
		cp "$songs/$song/score.xml" "$work/score.xml"
		sox "$songs/$song/melody.wav" -r 11025 -C 0 "$work/melody.ogg" trim 0 6
		sox "$songs/$song/backing.wav" -r 11025 -C 0 "$work/backing.ogg" trim 0 6
		bundle "$id/$song/content" "$work/score.xml" "$work/melody.ogg" "$work/backing.ogg"
		start=$(sed -n 's|.*<PreviewStartTime>\(.*\)</PreviewStartTime>.*|\1|p' "$songs/$song/info.xml")
		sox -m "$songs/$song/melody.wav" "$songs/$song/backing.wav" -r 11025 -C 0 "$work/preview.ogg" trim "${start:-0}" 4
		bundle "$id/$song/preview" "$work/preview.ogg"
	done
}

pack nursery-rhymes "Nursery Rhymes" "Canções de Embalar" hot-cross-buns mary-had-a-little-lamb
pack french-songs "French Songs" "Canções Francesas" au-clair-de-la-lune hot-cross-buns

{
	printf '{"LastUpdate":"%s","AssetBundles":[' "$stamp"
	sep=""
	for id in $ids; do printf '%s{"Id":"%s","LastUpdate":"%s"}' "$sep" "$id" "$stamp"; sep=","; done
	printf ']}\n'
} > data/dlclist
