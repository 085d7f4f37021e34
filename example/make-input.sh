#!/usr/bin/env bash
# Makes the stand-in server's input folder for the example (example/Program.cs):
#   media/          a 3-second clip made with ffmpeg (test picture and a tone), its audio, a cover
#   www.youtube.com/watch            the watch page of every video id: its player response streams media/
#   vimeo.com/76979871, vimeo/...    a Vimeo page and the player config it names
#   routes.json, www.facebook.com/   the fb.watch short link's redirect to a Facebook watch page; the
#                                    yt-dlp stand-in (stubs/yt-dlp) is installed as yt-dlp.exe in the
#                                    AppData folder, with a map of that video to media/
#   api.downloader.example/...       the backend answers the chain asks for (the licence is refused by
#                                    the server itself, whatever this folder holds)
# Usage: make-input.sh <folder> <port>   (<port>: where the stand-in server will listen)
set -euo pipefail
[ $# -eq 2 ] || { echo "usage: $0 <folder> <port>" >&2; exit 2; }
dir=$1
base=http://127.0.0.1:$2
mkdir -p "$dir"/{media,www.youtube.com,i3.ytimg.com/vi/exampleVid1,vimeo.com,vimeo/76979871,www.facebook.com,api.downloader.example/{admin,time}}
dir=$(cd "$dir" && pwd)

ff() { ffmpeg -v error -y "$@"; }
ff -f lavfi -i testsrc=size=320x240:rate=15 -f lavfi -i sine=frequency=440 -t 3 -shortest -pix_fmt yuv420p "$dir/media/clip.mp4"
ff -i "$dir/media/clip.mp4" -vn -c:a copy -metadata title="Red Canyon - Desert Wind" -metadata artist="Red Canyon" "$dir/media/audio.m4a"
ff -f lavfi -i color=c=orange:s=64x64 -frames:v 1 "$dir/media/cover.jpg"
cp "$dir/media/cover.jpg" "$dir/i3.ytimg.com/vi/exampleVid1/mqdefault.jpg"

# YouTube: itag 18 is a muxed 360p mp4, itag 140 an m4a audio stream (direct URLs, no cipher).
cat > "$dir/www.youtube.com/watch" <<EOF
<html><head><script>var ytInitialPlayerResponse = {"playabilityStatus":{"status":"OK"},"videoDetails":{"videoId":"exampleVid1","title":"Swift Fox - Night Drive","lengthSeconds":"3","author":"Swift Fox Official"},"streamingData":{"formats":[{"itag":18,"url":"$base/media/clip.mp4"}],"adaptiveFormats":[{"itag":140,"url":"$base/media/audio.m4a"}]}};</script></head></html>
EOF

# Vimeo: the page names the player config; the config holds the info and the progressive streams.
cat > "$dir/vimeo.com/76979871" <<EOF
<html><script>window.clip_page_config = {"clip":{"id":76979871},"player":{"config_url":"$base/vimeo/76979871/config.json"}};</script></html>
EOF
cat > "$dir/vimeo/76979871/config.json" <<EOF
{"request":{"files":{"progressive":[{"url":"$base/media/clip.mp4","height":240}]},"lang":"en"},"video":{"title":"Blue Harbour - Morning Tide","duration":3,"owner":{"name":"Blue Harbour"},"thumbs":{"640":"$base/media/cover.jpg"}}}
EOF

# Facebook: fb.watch redirects to the watch page; yt-dlp's stand-in gives the audio and the clip
# (sd_src) of the video that the host asks for, and is found where the hosts look (the AppData folder).
cat > "$dir/routes.json" <<EOF
{"https://fb.watch/exampleFb01/": {"status": 302, "location": "https://www.facebook.com/watch/?v=1000000001"},
 "https://www.facebook.com/watch/": "www.facebook.com/watch.html"}
EOF
echo '<html><title>Facebook</title></html>' > "$dir/www.facebook.com/watch.html"
here=$(cd "$(dirname "$0")/.." && pwd)
app=$(sed -n 's/.*ApplicationAppDataRoamingName = "\(.*\)";/\1/p' "$here/Brilenex.Common/ConfigurationTokens.cs")
bin=${XDG_CONFIG_HOME:-$HOME/.config}/$app
mkdir -p "$bin"
install -m 755 "$here/stubs/yt-dlp/yt-dlp" "$bin/yt-dlp.exe"
fb=https://www.facebook.com/video.php?v=1000000001
printf '%s\t%s\t%s\n%s\t%s\t%s\tsd_src\n' "$fb" "$dir/media/audio.m4a" "$base/media/audio.m4a" \
  "$fb" "$dir/media/clip.mp4" "$base/media/clip.mp4" > "$bin/yt-dlp.map"

# Backend: no video is banned; the time is this script's.
echo '{"isBanned":false}' > "$dir/api.downloader.example/admin/isBanned"
echo "{\"time\":\"$(date -u +%Y-%m-%dT%H:%M:%SZ)\"}" > "$dir/api.downloader.example/time/getUtc"
echo "input folder $dir ready for a stand-in server at $base/"
