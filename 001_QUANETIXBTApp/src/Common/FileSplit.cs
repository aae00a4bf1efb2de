/*
 * Reads a file in fixed-size pieces; PieceSize starts as the whole file, one piece, and each
 * getPiece reopens the file.
 */
using System;
using System.IO;

namespace QUANETIX.BT.Common
{
    /// <summary>A file cut into pieces of PieceSize bytes (the last one holds the rest).</summary>
    public interface IFileCut
    {
        long FileSize { get; }
        long PieceSize { get; set; }
        int PieceCount { get; }
        byte[] getPiece(int index);
    }

    public class FileSplit : IFileCut
    {
        private readonly string _filePath;

        public FileSplit(string filePath)
        {
            _filePath = filePath;
            FileSize = new FileInfo(filePath).Length;
            PieceSize = FileSize;
        }

        public long FileSize { get; }
        public long PieceSize { get; set; }
        /// <summary>
        /// Rounds up: 10 bytes in pieces of 4 give (10+3)/4 = 3 pieces; an empty file gives 0.
        /// </summary>
        public int PieceCount => PieceSize <= 0 ? 0 : (int)((FileSize + PieceSize - 1) / PieceSize);

        public byte[] getPiece(int index)
        {
            long start = index * PieceSize;
            // Only the last piece is shorter: there index 2 starts at 8 and holds min(4, 10-8) = 2
            // bytes.
            var piece = new byte[Math.Min(PieceSize, FileSize - start)];
            using (var stream = File.OpenRead(_filePath))
            {
                stream.Position = start;
                int read = 0;
                // Read may return fewer bytes than asked, so it repeats until the piece is full.
                while (read < piece.Length)
                    read += stream.Read(piece, read, piece.Length - read);
            }
            return piece;
        }
    }
}
