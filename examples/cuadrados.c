/* Suma de los cuadrados de n, n-1, ..., 1 */
int total;

int cuadrado(int x) {
    return x * x;
}

void main() {
    int n;
    read(n);
    total = 0;
    while (n > 0) {
        total = total + cuadrado(n);
        n = n - 1;
    }
    write(total);
}
