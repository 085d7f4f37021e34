/*
 * Turns a stream URL and its numeric format code into a YouTubeVideoDownloadInfo by looking the
 * code up in a fixed static table of known formats. Build is the single entry point. On a hit it
 * copies the row's container type, audio bitrate, resolution and adaptive kind into the result; on
 * a miss it returns a result built from the URL alone. The rows are instances of the private
 * FormatInfo holder, created once when the class is first used, and Build only reads them
 * afterwards. Supporting a new format code means adding one row, with no change to Build.
 */
using System.Collections.Generic;
using Brilenex.MediaSources.YouTube.Models;
using Brilenex.MediaSources.YouTube.Models.Enums;
using Brilenex.MediaTypes.Enums;

namespace Brilenex.MediaSources.YouTube.Builders
{
    /// <summary>
    /// Static and stateless apart from the lookup table, so callers use Build without an instance.
    /// The table is a static field filled by a collection initializer. Any problem in it, such as a
    /// repeated key, therefore surfaces as a TypeInitializationException on the first use of the
    /// class, not at the offending row.
    /// </summary>
    public static class YouTubeVideoDownloadInfoBuilder
    {
        /// <summary>
        /// Returns a new info object on every call, and nothing is cached. Only the format code is
        /// interpreted; the URL is handed to the result unchanged in both branches. For example,
        /// Build(u, 22) finds the Mp4 row with 720 and 192 and yields Mp4, bitrate 192, resolution
        /// 720, AdaptiveType.None. Build(u, 999) finds nothing and yields an info carrying only u.
        /// Zero or negative codes are ordinary misses, since no such key exists.
        /// </summary>
        public static YouTubeVideoDownloadInfo Build ( string url , int formatCode )
        {
            // TryGetValue does one hash lookup and reports a miss through its return value instead
            // of throwing, so an unlisted code never raises KeyNotFoundException here. Matching is
            // exact integer equality, so neighbouring codes never stand in for each other. For
            // example, 246 hits its own row with resolution 480, while 247 hits a different row
            // with 720.
            if ( !FormatInfos.TryGetValue ( formatCode , out FormatInfo formatInfo ) )
            {
                // Unlisted-code path: only the URL is supplied, so the result says nothing about
                // container, resolution, bitrate or adaptive kind. For example, code 7 has no row
                // and lands here, as does any code added upstream before a matching row exists.
                return new YouTubeVideoDownloadInfo ( url );
            }

            // The arguments here go type, bitrate, resolution, adaptive kind, which differs from
            // the order of FormatInfo's constructor. Bitrate and resolution are both int, so
            // swapping them would still compile; keep this call matched to
            // YouTubeVideoDownloadInfo's constructor. For example, code 140 produces Mp4, 128, 0,
            // AdaptiveType.Audio; the 0 is expected, because every AdaptiveType.Audio row stores
            // resolution 0.
            return new YouTubeVideoDownloadInfo ( url , formatInfo.SourceMediaType , formatInfo.AudioBitrate , formatInfo.Resolution , formatInfo.AdaptiveType );
        }

        /// <summary>
        /// Immutable holder for one table row. Every field is readonly and set once by the
        /// constructor, so the shared static instances cannot be altered after the table is built.
        /// Being private, its layout can change freely: callers only ever see the
        /// YouTubeVideoDownloadInfo that Build produces from it.
        /// </summary>
        private class FormatInfo
        {
            /// <summary>
            /// Container of the stream, forwarded as the first argument of the result. Flv appears
            /// only in rows 5, 6, 34 and 35, and ThreeGp only in rows 13, 17 and 36. The Video and
            /// Audio adaptive rows use Mp4 or WebM alone.
            /// </summary>
            public readonly SourceMediaType SourceMediaType;
            /// <summary>
            /// Resolution figure for the row, with 0 where the table gives none: every
            /// AdaptiveType.Audio row and code 13. Several rows write it as 00, which is the same
            /// integer. Non-zero values run from 144 (codes 17, 160, 278, 330) up to 4320 (codes
            /// 138, 272). Many codes share one value; for example 22, 45, 84, 102, 136, 169, 247,
            /// 298, 302 and 334 all carry 720.
            /// </summary>
            public readonly int             Resolution;
            /// <summary>
            /// True only in rows 82 to 85 and 100 to 102, all of which are AdaptiveType.None. Every
            /// other row passes false.
            /// </summary>
            public readonly bool            Is3D;
            /// <summary>
            /// Audio codec of the row. Mp3 appears only in the Flv rows 5 and 6. Vorbis and Opus
            /// appear only with WebM, and Opus only in the adaptive audio rows 249 to 251. Aac
            /// covers the Mp4 and ThreeGp rows that have audio, plus Flv rows 34 and 35. Every
            /// AdaptiveType.Video row uses AudioType.Unknown, matching its 0 bitrate.
            /// </summary>
            public readonly AudioType       AudioType;
            /// <summary>
            /// Audio bitrate as a plain integer, with 0 where the row gives no figure: every
            /// AdaptiveType.Video row and code 13. Non-zero values run from 24 (code 17) to 320
            /// (codes 325 and 328). Build copies it as the second argument of the result, so code
            /// 251 yields 160 and code 249 yields 50.
            /// </summary>
            public readonly int             AudioBitrate;
            /// <summary>
            /// Splits the rows into three groups. None covers every row with a key of 102 or below;
            /// each has a resolution and, except code 13, a bitrate. Video covers rows with a
            /// resolution, AudioType.Unknown and bitrate 0. Audio covers rows with a codec and
            /// bitrate but resolution 0. Build forwards it as the last argument of the result.
            /// </summary>
            public readonly AdaptiveType    AdaptiveType;

            /// <summary>
            /// Parameters are positional in the order every table row uses: type, resolution, 3D
            /// flag, audio type, bitrate, adaptive kind. Resolution and bitrate are both int, so
            /// check each new row against this order; a swapped pair compiles and is stored as
            /// written.
            /// </summary>
            public FormatInfo ( SourceMediaType sourceMediaType , int resolution , bool is3D , AudioType audioType , int audioBitrate , AdaptiveType adaptiveType )
            {
                // Assignments copy the parameters with no range checks, so a zero, negative or
                // swapped value in a row reaches Build's result unchanged.
                SourceMediaType = sourceMediaType;
                Resolution      = resolution;
                Is3D            = is3D;
                // Codec and bitrate are stored independently, and nothing ties a known codec to a
                // non-zero bitrate. Code 13 therefore holds Aac with 0.
                AudioType       = audioType;
                AudioBitrate    = audioBitrate;
                AdaptiveType    = adaptiveType;
            }
        }

        #region InfoDictionaries

        #region FormatCodes

        /// <summary>
        /// Keyed by format code. Row order in the initializer does not affect lookup, which is why
        /// the adaptive audio rows 139 to 328 sit between the Mp4 and WebM video rows. Each key
        /// must appear once, because the initializer calls Add and a repeated key throws while this
        /// static field is initialized. Several codes map to identical values, so their results are
        /// indistinguishable: 59 and 78; 141, 256 and 258; 325 and 328; 168, 218, 219, 244, 245,
        /// 246 and 333.
        /// </summary>
        private static readonly IReadOnlyDictionary < int , FormatInfo > FormatInfos = new Dictionary < int , FormatInfo >
                                                                                      {
                                                                                              {
                                                                                                      5 , new FormatInfo ( SourceMediaType.Flv , 240 , false , AudioType.Mp3 , 64 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      6 , new FormatInfo ( SourceMediaType.Flv , 270 , false , AudioType.Mp3 , 64 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      13 , new FormatInfo ( SourceMediaType.ThreeGp , 0 , false , AudioType.Aac , 0 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      17 , new FormatInfo ( SourceMediaType.ThreeGp , 144 , false , AudioType.Aac , 24 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      18 , new FormatInfo ( SourceMediaType.Mp4 , 360 , false , AudioType.Aac , 96 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      22 , new FormatInfo ( SourceMediaType.Mp4 , 720 , false , AudioType.Aac , 192 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      34 , new FormatInfo ( SourceMediaType.Flv , 360 , false , AudioType.Aac , 128 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      35 , new FormatInfo ( SourceMediaType.Flv , 480 , false , AudioType.Aac , 128 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      36 , new FormatInfo ( SourceMediaType.ThreeGp , 240 , false , AudioType.Aac , 38 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      37 , new FormatInfo ( SourceMediaType.Mp4 , 1080 , false , AudioType.Aac , 192 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      38 , new FormatInfo ( SourceMediaType.Mp4 , 3072 , false , AudioType.Aac , 192 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      43 , new FormatInfo ( SourceMediaType.WebM , 360 , false , AudioType.Vorbis , 128 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      44 , new FormatInfo ( SourceMediaType.WebM , 480 , false , AudioType.Vorbis , 128 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      45 , new FormatInfo ( SourceMediaType.WebM , 720 , false , AudioType.Vorbis , 192 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      46 , new FormatInfo ( SourceMediaType.WebM , 1080 , false , AudioType.Vorbis , 192 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      59 , new FormatInfo ( SourceMediaType.Mp4 , 480 , false , AudioType.Aac , 128 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      78 , new FormatInfo ( SourceMediaType.Mp4 , 480 , false , AudioType.Aac , 128 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      82 , new FormatInfo ( SourceMediaType.Mp4 , 360 , true , AudioType.Aac , 96 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      83 , new FormatInfo ( SourceMediaType.Mp4 , 240 , true , AudioType.Aac , 96 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      84 , new FormatInfo ( SourceMediaType.Mp4 , 720 , true , AudioType.Aac , 152 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      85 , new FormatInfo ( SourceMediaType.Mp4 , 520 , true , AudioType.Aac , 152 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      100 , new FormatInfo ( SourceMediaType.WebM , 360 , true , AudioType.Vorbis , 128 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      101 , new FormatInfo ( SourceMediaType.WebM , 360 , true , AudioType.Vorbis , 192 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      102 , new FormatInfo ( SourceMediaType.WebM , 720 , true , AudioType.Vorbis , 192 , AdaptiveType.None )
                                                                                              } ,
                                                                                              {
                                                                                                      133 , new FormatInfo ( SourceMediaType.Mp4 , 240 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      134 , new FormatInfo ( SourceMediaType.Mp4 , 360 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      135 , new FormatInfo ( SourceMediaType.Mp4 , 480 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      136 , new FormatInfo ( SourceMediaType.Mp4 , 720 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      137 , new FormatInfo ( SourceMediaType.Mp4 , 1080 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      138 , new FormatInfo ( SourceMediaType.Mp4 , 4320 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      160 , new FormatInfo ( SourceMediaType.Mp4 , 144 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      212 , new FormatInfo ( SourceMediaType.Mp4 , 480 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      264 , new FormatInfo ( SourceMediaType.Mp4 , 1440 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      266 , new FormatInfo ( SourceMediaType.Mp4 , 2160 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      298 , new FormatInfo ( SourceMediaType.Mp4 , 720 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      299 , new FormatInfo ( SourceMediaType.Mp4 , 1080 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      139 , new FormatInfo ( SourceMediaType.Mp4 , 00 , false , AudioType.Aac , 48 , AdaptiveType.Audio )
                                                                                              } ,
                                                                                              {
                                                                                                      140 , new FormatInfo ( SourceMediaType.Mp4 , 00 , false , AudioType.Aac , 128 , AdaptiveType.Audio )
                                                                                              } ,
                                                                                              {
                                                                                                      141 , new FormatInfo ( SourceMediaType.Mp4 , 00 , false , AudioType.Aac , 256 , AdaptiveType.Audio )
                                                                                              } ,
                                                                                              {
                                                                                                      256 , new FormatInfo ( SourceMediaType.Mp4 , 00 , false , AudioType.Aac , 256 , AdaptiveType.Audio )
                                                                                              } ,
                                                                                              {
                                                                                                      258 , new FormatInfo ( SourceMediaType.Mp4 , 00 , false , AudioType.Aac , 256 , AdaptiveType.Audio )
                                                                                              } ,
                                                                                              {
                                                                                                      325 , new FormatInfo ( SourceMediaType.Mp4 , 00 , false , AudioType.Aac , 320 , AdaptiveType.Audio )
                                                                                              } ,
                                                                                              {
                                                                                                      328 , new FormatInfo ( SourceMediaType.Mp4 , 00 , false , AudioType.Aac , 320 , AdaptiveType.Audio )
                                                                                              } ,
                                                                                              {
                                                                                                      167 , new FormatInfo ( SourceMediaType.WebM , 360 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      168 , new FormatInfo ( SourceMediaType.WebM , 480 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      169 , new FormatInfo ( SourceMediaType.WebM , 720 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      170 , new FormatInfo ( SourceMediaType.WebM , 1080 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      218 , new FormatInfo ( SourceMediaType.WebM , 480 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      219 , new FormatInfo ( SourceMediaType.WebM , 480 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      242 , new FormatInfo ( SourceMediaType.WebM , 240 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      243 , new FormatInfo ( SourceMediaType.WebM , 360 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      244 , new FormatInfo ( SourceMediaType.WebM , 480 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      245 , new FormatInfo ( SourceMediaType.WebM , 480 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      246 , new FormatInfo ( SourceMediaType.WebM , 480 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      247 , new FormatInfo ( SourceMediaType.WebM , 720 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      248 , new FormatInfo ( SourceMediaType.WebM , 1080 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      271 , new FormatInfo ( SourceMediaType.WebM , 1440 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      272 , new FormatInfo ( SourceMediaType.WebM , 4320 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      278 , new FormatInfo ( SourceMediaType.WebM , 144 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      302 , new FormatInfo ( SourceMediaType.WebM , 720 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      303 , new FormatInfo ( SourceMediaType.WebM , 1080 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      308 , new FormatInfo ( SourceMediaType.WebM , 1440 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      313 , new FormatInfo ( SourceMediaType.WebM , 2160 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      315 , new FormatInfo ( SourceMediaType.WebM , 2160 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      330 , new FormatInfo ( SourceMediaType.WebM , 144 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      331 , new FormatInfo ( SourceMediaType.WebM , 240 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      332 , new FormatInfo ( SourceMediaType.WebM , 360 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      333 , new FormatInfo ( SourceMediaType.WebM , 480 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      334 , new FormatInfo ( SourceMediaType.WebM , 720 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      335 , new FormatInfo ( SourceMediaType.WebM , 1080 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      336 , new FormatInfo ( SourceMediaType.WebM , 1440 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      337 , new FormatInfo ( SourceMediaType.WebM , 2160 , false , AudioType.Unknown , 00 , AdaptiveType.Video )
                                                                                              } ,
                                                                                              {
                                                                                                      171 , new FormatInfo ( SourceMediaType.WebM , 00 , false , AudioType.Vorbis , 128 , AdaptiveType.Audio )
                                                                                              } ,
                                                                                              {
                                                                                                      172 , new FormatInfo ( SourceMediaType.WebM , 00 , false , AudioType.Vorbis , 256 , AdaptiveType.Audio )
                                                                                              } ,
                                                                                              {
                                                                                                      249 , new FormatInfo ( SourceMediaType.WebM , 00 , false , AudioType.Opus , 50 , AdaptiveType.Audio )
                                                                                              } ,
                                                                                              {
                                                                                                      250 , new FormatInfo ( SourceMediaType.WebM , 00 , false , AudioType.Opus , 70 , AdaptiveType.Audio )
                                                                                              } ,
                                                                                              {
                                                                                                      251 , new FormatInfo ( SourceMediaType.WebM , 00 , false , AudioType.Opus , 160 , AdaptiveType.Audio )
                                                                                              }
                                                                                      };

        #endregion
        #endregion
    }
}
