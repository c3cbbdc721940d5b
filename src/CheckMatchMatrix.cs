/*
 * Masks a rectangular board area so callers can test which cells belong to it; the mask is either
 * fully set or circular.
 */
using UnityEngine;

public class CheckMatchMatrix {
    private int _matrixWidth;
    private int _matrixHeight;
    private int _originOffsetX;
    private int _originOffsetY;
    private bool[,] _matrix;

    /// <summary>
    /// x and y are the minimum corner and z and w the maximum, both inclusive. For example, rect
    /// (2,3,6,5) gives a 5 by 3 grid whose cell (0,0) is board cell (2,3).
    /// </summary>
    public CheckMatchMatrix(Vector4 rect) {
        _matrixWidth = (int)(rect.z - rect.x) + 1;
        _matrixHeight = (int)(rect.w - rect.y) + 1;
        _originOffsetX = (int)rect.x;
        _originOffsetY = (int)rect.y;
        _matrix = new bool[_matrixWidth, _matrixHeight];
    }

    public void CreateFullFieldMatrix() {
        for (int x = 0; x < _matrixWidth; x++) {
            for (int y = 0; y < _matrixHeight; y++) {
                _matrix[x, y] = true;
            }
        }
    }

    /// <summary>
    /// The centre is the grid middle shifted by offset, and a cell is kept when its screen position
    /// lies closer to the centre than radiusInPixels.
    /// </summary>
    public void CreateCircularMatrix(int radiusInPixels, BoardPos offset) {
        int radius = radiusInPixels;
        BoardPos center = new BoardPos(_matrixWidth / 2, _matrixHeight / 2);
        center += offset;
        for (int x = 0; x < _matrixWidth; x++) {
            for (int y = 0; y < _matrixHeight; y++) {
                _matrix[x, y] = Vector2.Distance(center.ToVector2ScreenPos(), new BoardPos(x, y).ToVector2ScreenPos()) < radius;
            }
        }
    }

    /// <summary>
    /// Converts board coordinates to grid indices; anything outside the grid returns false rather
    /// than an error.
    /// </summary>
    public bool Test(int x, int y) {
        x = x - _originOffsetX;
        y = y - _originOffsetY;

        return x < _matrixWidth 
            && x >= 0 
            && y < _matrixHeight 
            && y >= 0 
            && _matrix[x, y];
    }
}
