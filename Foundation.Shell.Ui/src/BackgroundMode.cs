/*
 * Three background choices, Dark, Light and Checker, with fixed numeric values.
 */
namespace Foundation.Shell.Ui;

public enum BackgroundMode
{
    Dark = 0,
    Light = 1,
    Checker = 2,
}
